/*
 * Keeps one persistent camera that letterboxes or pillarboxes the view to a 640×1136 design aspect
 * and moves between scenes placed at fixed positions in one world. Awake keeps a single instance,
 * sets the camera's viewport rect and resolutionScale, then calls SceneInit to build the scene
 * position table and record each follow object's starting position. SceneTrans moves Camera.main
 * to a scene's position, shifts the follow objects with it and updates App.sceneName. BackTrans
 * returns to the scene that was last left. SceneInit must run before SceneTrans, because scenePos
 * and followObjPos are built there.
 */
using UnityEngine;
using VelriNex;
using System.Collections.Generic;

public class CameraUtility : MonoBehaviour {

	public static CameraUtility instance;
    public static float gameScreenWidth = 640;
    public static float gameScreenHeight = 1136;
    public static float resolutionScale = -1;

	private int fixWidth,fixHeight;
    private Camera fixedCamera;

    public Dictionary<string, Vector3> scenePos;
    public GameObject[] followObj;
    private string oldScene;
    private Vector3[] followObjPos;
    private bool portrait = true;
    void Awake()
    {
        // A second copy destroys its own GameObject, so only the first instance survives scene
        // loads.
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);
        fixWidth = Screen.width;
        fixHeight = Screen.height;
        // With portrait true, width receives Screen.height and height receives Screen.width; these
        // values only feed the resolutionScale division in calc_aspect.
        int width = portrait ? fixHeight : fixWidth;
        int height = portrait ? fixWidth : fixHeight;
        fixedCamera = GetComponent<Camera>();
        fixedCamera.rect = calc_aspect(width, height, out resolutionScale);
        SceneInit();
    }
    /// <summary>
    /// Compares the window aspect with the design aspect. With 640/1136 ≈ 0.563 and a 750×1334
    /// window (≈ 0.562), scale_height ≈ 0.998 &lt; 1, so the rect keeps full width, with height
    /// 0.998 and a y offset of ≈ 0.001 to centre it. A wider window (scale_height &gt; 1) instead
    /// gets a centred width of 1/scale_height at full height.
    /// </summary>
    private Rect calc_aspect(float width, float height, out float res_scale)
    {
        var wh_aspect = gameScreenWidth / gameScreenHeight;
        var window_aspect = (float)Screen.width / (float)Screen.height;
        var scale_height = window_aspect / wh_aspect;
        Rect rect = new Rect(0f, 0f, 1f, 1f);

        if (1f > scale_height)
        {
            rect.x = 0;
            rect.width = 1f;
            rect.y = (1f - scale_height) / 2f;
            rect.height = scale_height;
            // width is a float, so Screen.width is promoted and the result is a fractional ratio
            // rather than an integer division.
            res_scale = Screen.width / width;
        }
        else
        {
            var scale_width = 1f / scale_height;
            rect.x = (1f - scale_width) / 2f;
            rect.width = scale_width;
            rect.y = 0;
            rect.height = 1f;
            res_scale = Screen.height / height;
        }
        return rect;
    }
    private void SceneInit()
    {
        // Centre of a 640×1136 area whose top-left corner is the scene origin, with y growing
        // negative downward; the camera sits at z -15.
        var main = new Vector3(gameScreenWidth / 2 , -gameScreenHeight / 2 , -15f);
        scenePos = new Dictionary<string, Vector3>();
        // Keys must match the names passed to SceneTrans, which indexes this table without
        // checking, so an unknown name throws KeyNotFoundException.
        scenePos.Add("HomeScene"        , new Vector3(    0, 0 ,0) + main);
        scenePos.Add("ShopScene"        , new Vector3( 1300, -1940, 0) + main);
        scenePos.Add("HistoryScene"     , new Vector3( 2600, -3880, 0) + main);
        scenePos.Add("StoryModeScene"   , new Vector3( 3900, -5850, 0) + main);
        scenePos.Add("LoadingScene"     , new Vector3( 5200, -7820, 0) + main);
        followObjPos = new Vector3[followObj.Length];
        for (int i = 0; i < followObj.Length; i++)
        {
            if(followObj[i] == null)
            {
                // A null entry gets the fixed position (320, -480, -14); SceneTrans skips null
                // entries anyway.
                followObjPos[i] = new Vector3(320, -480, -14f);
                continue;
            }
            followObjPos[i] = followObj[i].transform.position;
        }
    }
    public void SceneTrans(string nextScene)
    {
        // A request for the current scene does nothing, so oldScene is not overwritten and
        // BackTrans still goes to the earlier scene.
        if (App.sceneName != nextScene)
        {
            oldScene = App.sceneName;
            App.sceneName = nextScene;
            Camera.main.transform.position = scenePos[nextScene];
            for (int i = 0; i < followObj.Length; i++)
            {
                if (followObj[i] == null)
                {
                    continue;
                }
                var pos = Vector3.zero;
                // Offsets are taken from the start position. For ShopScene (camera at 1620,
                // -2508), an object that started at (100, -200) moves to (1620+100-320,
                // -2508-200+480) = (1400, -2228) and keeps its z.
                pos.x = scenePos[nextScene].x + followObjPos[i].x  - 320f;
                pos.y = scenePos[nextScene].y + followObjPos[i].y + 480f;
                pos.z = followObjPos[i].z;
                followObj[i].transform.position = pos;
            }
        }
    }
    /// <summary>
    /// oldScene is null until a SceneTrans has actually changed scene, so this depends on an
    /// earlier scene change.
    /// </summary>
    public void BackTrans()
    {
        SceneTrans(oldScene);
    }

}

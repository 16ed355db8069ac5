/*
 * A persistent singleton takes screenshots for sharing. It makes sure an Img folder exists under
 * persistentDataPath and removes the previous temporary src.png. It then asks ScreenShotCamera to
 * capture, and in the callback opens a SharePopup offset (-320, +480) from the camera position at
 * z -10.1.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.IO;
using System;
using VelriNex;

public class CaptureScreenShotManager : MonoBehaviour
{
    private const string temporaryScreenshotFilename = "src.png";
    public static CaptureScreenShotManager instance;

    void Start()
    {
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    static Action<bool> ee;

    /// <summary>
    /// スクリーンショットを撮影
    /// </summary>
    public void CaptureScreenShot()
    {
        Debug.Log("CaptureScreenShot ()");
        if (!Directory.Exists(Application.persistentDataPath + "/" + "Img"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + "Img");

        }
        // File.Delete does not throw when the file is absent, so this is harmless on the first
        // run; the directory is created first because it must exist.
        File.Delete(Application.persistentDataPath + "/" + "Img/" + temporaryScreenshotFilename);

        ScreenShotCamera.instance.ScreenShot((bool res)=>
            {
                var cameraPos = Camera.main.transform.position;
                var pos = new Vector3(cameraPos.x - 320, cameraPos.y + 480, -10.1f);
                // CreatePopup returns null while another popup is open, so in that case nothing is
                // shown. The callback ignores res.
                var popup = Util.CreatePopup("Prefab/Popup/SharePopup", "SharePopup");
                if (popup == null)
                {
                    return;
                }
                popup.transform.position = pos;
            }
            );


    }
}

/*
 * Loads the popup background from StreamingAssets at Image/lose_popup/ plus App.sharePath and
 * ".png", after setting App.sharePath to "lose_boss01". On a request error the coroutine logs the
 * error and stops, leaving the sprite unchanged.
 */
using UnityEngine;
using System.Collections;
using VelriNex;

public class NextStagePopupBG : MonoBehaviour
{
    SpriteRenderer sr;
    // Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        int row = Mathf.Clamp(App.enemyIDs[0] - App.charaNum.Length, 0, 999);
        int col = App.enemyEvo;

        App.sharePath = "lose_boss01";
        Debug.Log(Application.streamingAssetsPath + "/Image/lose_popup/" + App.sharePath + ".png");
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        string path = string.Empty;
        path += Application.streamingAssetsPath + "/Image/lose_popup/" + App.sharePath + ".png";
        // The WWW request is disposed after the sprite is built from its downloaded bytes.
        using (WWW www = new WWW(path))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error);
                yield break;
            }
            sr.sprite = Util.ImageToSprite(www.bytes, Util.center);
        }
    }
}

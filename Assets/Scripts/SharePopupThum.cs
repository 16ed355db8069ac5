/*
 * Polls every 0.1 s for a sprite at Img/src.png until one loads, and scales the thumbnail from the
 * screen size.
 */
using UnityEngine;
using System.Collections;
using VelriNex;

public class SharePopupThum : MonoBehaviour
{
    SpriteRenderer sr;
	// Use this for initialization
	void Start ()
    {
        sr = GetComponent<SpriteRenderer>();
        StartCoroutine(GetImage());


        float scaleW = 1.0f;

        Debug.Log("w:" + Screen.width + "/h:" + Screen.height);
        // In landscape the width sets the scale, otherwise the height; e.g. a landscape screen
        // 1600 pixels wide gives 0.25.
        if (Screen.width > Screen.height) //横
        {
            scaleW = 400.0f / Screen.width;
        }
        else
        {
            scaleW = 275.0f / Screen.height;
        }

        this.transform.localScale = new Vector3(scaleW, scaleW, 1.0f);
	}

    IEnumerator GetImage()
    {
        while (sr.sprite == null)
        {
            sr.sprite = Util.GetSprite("Img/src.png", Util.center, isOverWrite: true);
            yield return new WaitForSeconds(0.1f);
        }
    }
}

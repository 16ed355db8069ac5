/*
 * Manages the footer's children and grandchildren: it hides them all while App.sceneName is
 * "StoryModeScene" and reactivates them after leaving it, and shows the "Mark" sprite whenever any
 * entry in App.isAnnotation is true. Start builds the name-to-object lookup that Update depends
 * on, and the mark refresh in Update runs only once App.isTouchClock is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VelriNex;

public class Footer : MonoBehaviour
{
    Dictionary<string, GameObject> obj;
    private bool isShow;

    private SpriteRenderer srItemMark;

    private bool isHideFooter;
    public Footer()
    {
    }

    delegate void Callback(float w, float h);

    [DllImport("__Internal")]
    
    static extern void GetUnityViewSize(Callback callback);


    static float height = 0;
	// Use this for initialization
    void Start()
    {
        obj = new Dictionary<string, GameObject>();
        // Only two levels are registered, and names must be unique across both or Add throws.
        foreach (Transform child in this.transform)
        {
            obj.Add(child.gameObject.name, child.gameObject);
            foreach (Transform cchild in child)
            {
                obj.Add(cchild.gameObject.name, cchild.gameObject);
            }
        }

        isShow = false;
        for (int i = 0; i < App.isAnnotation.Length; ++i)
        {
            if (App.isAnnotation[i])
            {
                isShow = true;
                break;
            }
        }

        srItemMark = obj["Mark"].GetComponent<SpriteRenderer>();
        srItemMark.enabled = isShow;
    }

    [AOT.MonoPInvokeCallback(typeof(Callback))]
    static void UnityViewSizeCallback(float w, float h)
    {
        // Stores the reported view height in the static field, which is shared by all instances.
        height = h;
    }

    // Update is called once per frame
    void Update()
    {
        // isHideFooter records the last applied state, so SetActive runs once per transition into
        // or out of the story scene rather than every frame.
        if (App.sceneName == "StoryModeScene" && isHideFooter == false)
        {
            isHideFooter = true;
            foreach (var key in obj.Keys)
            {
                obj[key].SetActive(false);
            }
        }
        else if (App.sceneName != "StoryModeScene" && isHideFooter == true)
        {
            isHideFooter = false;
            foreach (var key in obj.Keys)
            {
                obj[key].SetActive(true);
            }
        }

        if (!App.isTouchClock) return;
        //硬直防止 Footerのセットアップが終了したら実行

        isShow = false;
        for (int i = 0; i < App.isAnnotation.Length; ++i)
        {
            if (App.isAnnotation[i])
            {
                isShow = true;
                break;
            }
        }

        srItemMark.enabled = isShow;
    }
}

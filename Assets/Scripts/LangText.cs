/*
 * Sets a Text or TextMesh on this object to the localised string for GetLangKey and, when
 * updateSec is positive, keeps refreshing it at that interval.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using VelriNex;

public class LangText : MonoBehaviour
{
    private Text uitext;
    private TextMesh tm;
    [SerializeField]
    private float updateSec;

    [SerializeField]
    private string GetLangKey =string.Empty;

	// Use this for initialization
    void Start()
    {
        Init();
        // With no positive interval, the component removes itself after the one-time fill, and the
        // text stays as set.
        if (updateSec <= 0f)
        {
            Destroy(this);
            return;
        }
        StartCoroutine(UpdateSec());
    }

    private void Init()
    {
        if (uitext == null)
        {
            uitext = GetComponent<Text>();
            if (uitext != null)
            {
                uitext.text = App.Rep(App.GetLang(GetLangKey));
            }
        }

        if (tm == null)
        {
            tm = GetComponent<TextMesh>();
            if (tm != null)
            {
                tm.text = App.Rep(App.GetLang(GetLangKey));
            }
        }
    }

    /// <summary>
    /// Text takes priority, so a TextMesh on the same object is refreshed only when no Text exists;
    /// the loop ends only when the coroutine stops with its object.
    /// </summary>
    IEnumerator UpdateSec()
    {
        while (true)
        {
            if (uitext != null)
            {
                uitext.text = App.Rep(App.GetLang(GetLangKey));    
            }
            else if (tm != null)
            {
                tm.text = App.Rep(App.GetLang(GetLangKey));
            }
            yield return new WaitForSeconds(updateSec);
        }
    }
}

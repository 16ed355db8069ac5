/*
 * Loads the selected item's thumbnail and tints it black when its count in App.itemNum is
 * negative, otherwise white, so items with negative counts appear as silhouettes.
 */
using UnityEngine;
using VelriNex;

public class ItemPopupThum : MonoBehaviour
{
    SpriteRenderer sr;
	// Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        if (App.itemNum[App.selectPopupItemID] >= 0)
        {
            sr.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            sr.color = new Color(0f, 0f, 0f, 1f);
        }
        sr.sprite = Util.GetSprite(string.Format("item_popup/item_thum_{0}.png", App.selectPopupItemID), Util.center);
    }
}

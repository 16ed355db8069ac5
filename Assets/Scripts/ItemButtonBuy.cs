/*
 * Shows or hides the buy button for the item in App.selectPopupItemID, re-evaluating whenever that
 * item's count in App.itemNum changes.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class ItemButtonBuy : MonoBehaviour
{
    SpriteRenderer sr;
    BoxCollider2D bc;
	// Use this for initialization
	void Start ()
    {
        sr = GetComponent<SpriteRenderer>();
        bc = GetComponent<BoxCollider2D>();
        num = App.itemNum[App.selectPopupItemID];
        UpdateBuyButton();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (num == App.itemNum[App.selectPopupItemID]) return;
        num = App.itemNum[App.selectPopupItemID];
        UpdateBuyButton();
	}

    int num = 0;
    void UpdateBuyButton()
    {
        int itemMaxLimit = 0;
        // Column 5 of the item row is the purchase limit, and -1 means unlimited; an unparsable
        // value leaves the limit at 0, which hides the button for any count of zero or more.
        int.TryParse(App.item[App.selectPopupItemID][5], out itemMaxLimit);
        if (itemMaxLimit == -1) itemMaxLimit = int.MaxValue;
        Debug.Log(itemMaxLimit);

        // A hidden button keeps its sprite but is fully transparent with its collider off, so it
        // cannot be tapped.
        if (App.itemNum[App.selectPopupItemID] == ConstValue.COST_NONE || App.itemNum[App.selectPopupItemID] >= itemMaxLimit)
        {
            sr.sprite = Resources.Load<Sprite>("Image/UI/bt_buy");
            sr.color = new Color(0f, 0f, 0f, 0f);
            bc.enabled = false;
        }
        else
        {
            sr.sprite = Resources.Load<Sprite>("Image/UI/bt_buy");
            sr.color = new Color(1f, 1f, 1f, 1f);
            bc.enabled = true;
        }
    }
}

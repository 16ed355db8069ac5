/*
 * Keeps the power-up shop buttons in step with App. Start caches the boost timer and each item
 * count, and Update redraws only entries whose App value has changed since the last frame.
 * UpdateBoostTimer opens the BoostRow and dims button item_9 while a boost is running.
 * UpdateItemNum restyles the button for item n according to its count or lock state.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

// パワーアップの全体管理
public class ShopContents : MonoBehaviour {

    private int boosttimer;
    private int[] itemNum = new int[20];
    private bool[] isItemMark = new bool[20];

    void Start () {
		boosttimer = (int)App.boostTimer;
		UpdateBoostTimer();


		if (App.item != null) {
			// Index 0 is never used; the cache takes its length from App.item but its values from
			// App.itemNum, so itemNum must be at least as long.
			itemNum = new int[App.item.Length];

			// すべてのパワーアップ
		    for (int i = 1; i < itemNum.Length; i++) {
			    itemNum[i] = App.itemNum[i];
			    UpdateItemNum(i);
			}
		}
	}
	
	void Update () {
	    if (App.isFinish) return;

	    // ブーストタイマーの更新
		if (boosttimer != App.boostTimer) {
			boosttimer = (int)App.boostTimer;
			UpdateBoostTimer();
		}

		// Without App.item, only the boost timer is kept up to date.
		if (App.item == null) return;

		// 個数の更新
	    for (int i = 1; i < App.item.Length; i++) { // すべてのパワーアップ
		    if (itemNum[i] == App.itemNum[i]) continue;
		    itemNum[i] = App.itemNum[i];
		    UpdateItemNum(i);
	    }
	}

	
	// ブーストタイマーの更新
    private void UpdateBoostTimer()
    {
        GameObject rowBoost = transform.FindDeep("BoostRow");
        if (rowBoost != null) {
	        LayoutElement le = rowBoost.GetComponent<LayoutElement>();
	        if (App.boostTimer > 0) {
	            // The row gets 100 units of layout height while the timer is above zero and
	            // collapses to 0 otherwise.
	            le.minHeight = 100f;
	        }
	        else {
	            le.minHeight = 0f;
	        }
		}

        GameObject item = transform.FindDeep("item_9");
        if (item != null) {

	        Button ibt = item.GetComponent<Button>();
	        if (App.boostTimer > 0) {
	            // While a boost runs, item_9 cannot be pressed and its icon is drawn at half
	            // alpha.
	            ibt.interactable = false;
	            item.FindDeep("item").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
	        }
	        else {
	            ibt.interactable = true;
	            item.FindDeep("item").GetComponent<Image>().color = new Color(1, 1, 1, 1);
	        }
        }
    }

    private void UpdateItemNum(int n)
    {
	    // Buttons are numbered from zero, so item n is drawn on "item_(n-1)"; item 1 uses item_0.
	    GameObject item = transform.FindDeep("item_" + (n - 1));
		if (item == null) return;

		Image image = item.GetComponent<Image>();
	    // Unlike FindDeep, FindChild looks only at direct children; the if checks below cover a
	    // missing Image, not a missing child.
	    Image icon = item.transform.FindChild("item").GetComponent<Image>();
	    Image lockimg = item.transform.FindChild("lock").GetComponent<Image>();
	    Button button = item.GetComponent<Button>();

		// Any count of 0 or more counts as unlocked and shows the full icon with no lock overlay.
		if (itemNum[n] >= 0) { // ロック解除されてる
		    image.sprite = Util.GetSprite(string.Format("icon/bt_frame.png"), Util.center);
		    image.color = new Color(1f, 1f, 1f, 1f);

			if (icon) { 
			    icon.sprite = Util.GetSprite(string.Format("icon/item_icon_{0:D2}.png", n), Util.center);
			    icon.color = new Color(1f, 1f, 1f, 1f);
		    }
		    if (lockimg) { 
		        lockimg.sprite = null;
		        lockimg.color = new Color(1f, 1f, 1f, 0f);
	        }
		    if (button) button.interactable = true;
		}
		else if (itemNum[n] == -2) { // 未知
		    image.sprite = Util.GetSprite(string.Format("icon/item_black.png"), Util.center);
		    image.color = new Color(1f, 1f, 1f, 1f);

			if (icon) { 
		        icon.sprite = null;
		        icon.color = new Color(1f, 1f, 1f, 0f);
	        }
		    if (lockimg) { 
		        lockimg.sprite = null;
		        lockimg.color = new Color(1f, 1f, 1f, 0f);
	        }
		    if (button) button.interactable = false;
		}
		else if (itemNum[n] == ConstValue.COST_NONE) { // 鍵がかかっているとき
		    image.sprite = Util.GetSprite(string.Format("icon/bt_frame.png"), Util.center);
		    image.color = new Color(1f, 1f, 1f, 1f);
		    if (icon) { 
			    icon.sprite = Util.GetSprite(string.Format("icon/item_iconS_{0:D2}.png", n), Util.center);
			    icon.color = new Color(1f, 1f, 1f, 1f);
		    }
		    if (lockimg) { 
		        lockimg.sprite = Util.GetSprite(string.Format("icon/bt_lock.png"), Util.center);
		        lockimg.color = new Color(1f, 1f, 1f, 1f);
	        }
		    if (button) button.interactable = true;
		}

	}


}

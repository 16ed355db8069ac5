/*
 * Fills the character shop UI from shared App state. InitMain sets starting icons once, and
 * UpdateMain refreshes levels, icons, tint and button state from App.charaNum, then boss icons
 * from App.cntLookedStory. Entries 0 and 1 of charaNum feed the HP and Tap texts, and each pooled
 * slot i shows character i+2.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

/// <summary>
/// CharaShopのView部分のスクリプト
/// </summary>
public class CharaShopView : MonoBehaviour
{
    public Image uiImage_HP;
    public Image uiImage_Tap;

    public UtilPrefabPool Group_Chara;
    public UtilPrefabPool Group_Enemy;
    public Text uiText_HP;
    public Text uiText_Tap;

    public void InitMain()
    {
        // The Tap icon is character 1; the D2 format pads it to "chara_icon01.png".
        uiImage_Tap.sprite = Util.GetSprite(string.Format("icon/chara_icon{0:D2}.png", 1), Util.center);

        for(int i=0; i<Group_Chara.pools.Length;i++) {
          
            Image item = Group_Chara.pools[i].GetComponent<Image>();
            // Slot i is offset by two, so slot 0 loads "chara_icon02.png" and slot 3 loads
            // "chara_icon05.png".
            item.sprite = Util.GetSprite(string.Format("icon/chara_icon{0:D2}.png", i+2), Util.center);
            item.color = new Color(1f, 1f, 1f, 1f);
        }

    }

    public void UpdateMain()
    {
	    // Nothing is drawn until charaNum exists; InitMain's icons stay in place until then.
	    if (App.charaNum == null) return;

        uiText_HP.text = "Lv." + App.charaNum[0];

        uiText_Tap.text = "Lv." + App.charaNum[1];

        for (int i = 0; i < Group_Chara.pools.Length; i++) {

            Text itemText = Group_Chara.pools[i].FindDeep("Text").GetComponent<Text>();
            Image item = Group_Chara.pools[i].GetComponent<Image>();
            Button itemBt = Group_Chara.pools[i].GetComponent<Button>();

		int n = i+2;

		    // Underscores are stripped and one is put back before each "v", so "ab_v1" becomes
		    // "abv1" and then "ab_v1", which is appended to the file name.
		    string evolv = App.JudgeCharaEvo(n).Replace("_", "").Replace("v", "_v");

		    // When the pool has more slots than charaNum has entries, the extra slots keep
		    // whatever they showed before.
		    if(n >= App.charaNum.Length) break;
		    // A positive value is a level and is shown as text; 0 shows the normal icon with no
		    // level; any other negative value besides those handled below leaves the slot
		    // unchanged.
		    if (App.charaNum[n] > 0) { // ロック解除されてる
                itemText.text = "Lv." + App.charaNum[n];
                item.sprite = Util.GetSprite(string.Format("icon/chara_icon{0:D2}" + evolv + ".png", n), Util.center);
                item.color = Color.white;
                itemBt.enabled = true;
		    }
		    else if (App.charaNum[n] == 0) {
                itemText.text = "";
                item.sprite = Util.GetSprite(string.Format("icon/chara_icon{0:D2}" + evolv + ".png", n), Util.center);
                item.color = Color.white;
                itemBt.enabled = true;
		    }
		    else if (App.charaNum[n] == ConstValue.COST_NONE) { // 鍵がかかっている + そもそも持ってない
                itemText.text = "";
                item.sprite = Util.GetSprite(string.Format("icon/chara_icon{0:D2}" + evolv + ".png", n), Util.center);
                item.color = new Color(0.5F, 0.5F, 0.5F, 0.5F);
                itemBt.enabled = true;
		    }
		    else if (App.charaNum[n] == -2) { // 未知
                itemText.text = "";
                item.sprite = Util.GetSprite(string.Format("icon/chara_iconS_{0:D2}.png", n), Util.center);
                item.color = Color.white;
                itemBt.enabled = false;
		    }
        }

	    for (int i = 0; i < Group_Enemy.pools.Length; i++) {

		    Button itemBt = Group_Enemy.pools[i].GetComponent<Button>();
		    Image itemImg = Group_Enemy.pools[i].GetComponent<Image>();

		    int ene = i + 1;

		    // Boss slot i is boss i+1 and is revealed only once story entry i+2 has been viewed,
		    // e.g. slot 0 needs cntLookedStory[2] >= 1.
		    if (ene + 1 >= App.cntLookedStory.Length) break;
		    if (App.cntLookedStory[ene+1] >= 1) {
                itemBt.interactable = true;
                itemImg.color = Color.white;
                itemImg.sprite = Util.GetSprite(string.Format("icon/charaboss_icon{0:D2}.png", ene), Util.center);
        // Interactable
		    }
		    else {
                itemBt.interactable = false;
                itemImg.color = Color.white;
                itemImg.sprite = Util.GetSprite("icon/item_black.png", Util.center);
            // Non Interactable
            }


	    }
    }

}

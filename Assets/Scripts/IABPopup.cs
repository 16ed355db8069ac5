/*
 * Fills a popup with up to four purchase buttons whose labels come from the server binding
 * "iab_button_name", a "|"-separated list, and forwards taps to InAppBillingManager. Start sets
 * the localised title and hides all four slots. Update then re-reads the binding each frame and
 * reveals one slot per entry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using VelriNex;

public class IABPopup : MonoBehaviour, IRecieverMessage
{
    public GameObject Free1;
    public GameObject Free2;
    public GameObject Free3;
    public GameObject Free4;

    TextMesh tmText_Title;

    private string[] wallOrders;
    private string wall_order;

    public void OnRecieve(string callFuncName, GameObject sender, string param)
    {
        if (callFuncName == "Wall")
        {
            // The third underscore-separated part of the sender name is a 1-based index; e.g.
            // "Button_Wall_2" buys index 1, and a non-numeric part leaves idx at 0, so -1 is
            // passed.
            string[] temp = sender.name.Split('_');
            if (temp.Length < 3) return;
            int idx = 0;
            int.TryParse(temp[2], out idx);
            InAppBillingManager.instance.OnBuy(idx - 1);
        }
    }

	// Use this for initialization
	void Start ()
    {
        name = "IABPopup";

        tmText_Title = transform.FindDeep("Text_Title").GetComponent<TextMesh>();
        tmText_Title.text = App.GetLang("free_popup_detail");

        Free1.SetActive(false);
        Free2.SetActive(false);
        Free3.SetActive(false);
        Free4.SetActive(false);
	}

    // Update is called once per frame
    void Update()
    {
        List<GameObject> textList = new List<GameObject>();

        wall_order = Server.GetBind("iab_button_name");

        if (wall_order == string.Empty) return; //起動時間内に受信できるとは限らないので、Updateを使って何度も取得する

        // Empty pieces are dropped, so "a||b" yields two labels and fills only slots 1 and 2.
        wallOrders = wall_order.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);

        // Entries beyond the fourth are ignored, and slots are only switched on here, so a shorter
        // list on a later frame leaves earlier slots visible.
        int cnt = wallOrders.Length;

        //判例は（4個登録ならば、cnt=4）
        if (cnt >= 1)
        {
            Free1.SetActive(true);
            Free1.FindDeep("Text").GetComponent<UnityEngine.UI.Text>().text = wallOrders[0];
        }
        if (cnt >= 2)
        {
            Free2.SetActive(true);
            Free2.FindDeep("Text").GetComponent<UnityEngine.UI.Text>().text = wallOrders[1];
        }
        if (cnt >= 3)
        {
            Free3.SetActive(true);
            Free3.FindDeep("Text").GetComponent<UnityEngine.UI.Text>().text = wallOrders[2];
        }
        if (cnt >= 4)
        {
            Free4.SetActive(true);
            Free4.FindDeep("Text").GetComponent<UnityEngine.UI.Text>().text = wallOrders[3];
        }
    }
}

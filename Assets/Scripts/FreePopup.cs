/*
 * Shows up to four offer-wall buttons and routes taps on them to ad providers. Each frame it reads
 * the server-bound wall_order, removes noah when that wall cannot open, splits the rest on '|' and
 * activates one button per entry. OnRecieve reads the number after the second underscore in the
 * sender's name as a one-based index into that order and opens the matching provider after calling
 * DeactiveInterstitial(1.0f).
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class FreePopup : MonoBehaviour , IEventSystemHandler , IRecieverMessage {

	public GameObject Free1;
	public GameObject Free2;
	public GameObject Free3;
	public GameObject Free4;

	TextMesh tmText_Title;

	string[] wallOrders;
	
	string wall_order;

	public void OnRecieve( string callFuncName , GameObject sender , string param ) {
		if ( callFuncName == "Wall" ) {
			// A sender named like Free_Btn_2 selects wallOrders[1]; names with fewer than three
			// parts are ignored, and an unknown entry does nothing.
			string[] ss = sender.name.Split("_"[0]);
			if ( ss.Length < 3 ) return;
			int id = 0;
			int.TryParse( ss[2] , out id );
			if ( wallOrders.Length < id ) return;
			switch ( wallOrders[id-1] ) {
			case "ca" :
				AdManager.ins.DeactiveInterstitial(1.0f);
				CARewardManager.instance.OnOpen();
				break;
			case "tapjoy" :
				AdManager.ins.DeactiveInterstitial(1.0f);
				TapjoyLib.instance.GetShowOffers();
				break;
			case "noah" :
				AdManager.ins.DeactiveInterstitial(1.0f);
				AD_NoahManager.instance.OpenWall ();
				break;
			case "chartboost" :
				AdManager.ins.DeactiveInterstitial(1.0f);
				AdManager.ins.ShowRewardVideo ();
				break;
			}
		}
	}

	void Start () {
		tmText_Title = transform.FindDeep("Text_Title").GetComponent<TextMesh>();
		tmText_Title.text = VelriNex.App.GetLang("free_popup_detail");
		Free1.SetActive(false);
		Free2.SetActive(false);
		Free3.SetActive(false);
		Free4.SetActive(false);
    }

	void Update() {
		List<GameObject> li = new List<GameObject>();

		wall_order = VelriNex.Server.GetBind("wall_order");

		if (wall_order == string.Empty)
		{
			return;
		}

		if (!AD_NoahManager.instance.IsOpenWallCheck())
		{
			// Removing the text leaves an empty segment that RemoveEmptyEntries drops, e.g.
			// "ca|noah|tapjoy" becomes ca and tapjoy, moving later entries up.
			wall_order = wall_order.Replace ("noah", string.Empty);
		}

		wallOrders = wall_order.Split(new string[] {"|"}, System.StringSplitOptions.RemoveEmptyEntries);
		
		int c = wallOrders.Length;
		
		// Buttons are only switched on here; a shorter order later does not deactivate them.
		if (c >= 1){
			Free1.SetActive(true);
		}
		if (c >= 2){
			Free2.SetActive(true);
		}
		if (c >= 3){
			Free3.SetActive(true);
		}
		if (c >= 4){
			Free4.SetActive(true);
		}
	}
}

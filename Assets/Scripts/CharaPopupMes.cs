/*
 * Every 0.2 seconds rebuilds the selected character's popup text: a title line chosen by evolution
 * stage, then either a message taken from the previous character's data when this one's count
 * equals COST_NONE, or a template filled with speed, cost, owned count and title. Templates come
 * from columns of the chara table and pass through Rep before their placeholders are replaced.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CharaPopupMes : MonoBehaviour {

	string nowEvo = string.Empty;
	TextMesh uText;
	int evo;

    void Start () {
		uText = GetComponent<TextMesh>();
		StartCoroutine( IUpdate() );
    }

	IEnumerator IUpdate() {
		while (true) {
			yield return new WaitForSeconds(0.2f);
			var sb = new System.Text.StringBuilder();

			nowEvo = VelriNex.App.JudgeCharaEvo(VelriNex.App.selectPopupCharaID);

			// Maps the prefix from JudgeCharaEvo to a stage index 0 to 2; any other string leaves
			// evo at its previous value.
			switch (nowEvo) {
			case "":
				evo = 0;
				break;
			case "v1_":
				evo = 1;
				break;
			case "v2_":
				evo = 2;
				break;
			}

			// Column 7 holds one title per stage separated by '|', indexed by evo, e.g. "A|B|C"
			// with evo 1 gives B.
			string[] title = VelriNex.App.chara[VelriNex.App.selectPopupCharaID][7].Split("|"[0]);
			sb.AppendLine( title[evo] );

			// With COST_NONE the text comes from the character at ID minus one, using that
			// character's own stage, column 9 template and title.
			if (VelriNex.App.charaNum[VelriNex.App.selectPopupCharaID] == ConstValue.COST_NONE) {
				nowEvo = VelriNex.App.JudgeCharaEvo( VelriNex.App.selectPopupCharaID-1 );

				switch (nowEvo) {
				case "":
					evo = 0;
					break;
				case "v1_":
					evo = 1;
					break;
				case "v2_":
					evo = 2;
					break;
				}

				string[] title2 = VelriNex.App.chara[VelriNex.App.selectPopupCharaID-1][7].Split("|"[0]);
				sb.AppendLine( VelriNex.App.Rep( VelriNex.App.chara[VelriNex.App.selectPopupCharaID-1][9] ).Replace( "%chara_title%" , string.Empty+title2[evo] ) );
			}
			else {
				double cost = 0;
				double up = 0;
				long num = VelriNex.App.charaNum[VelriNex.App.selectPopupCharaID];

				// Columns 2 and 3 are parsed as doubles, and a failed parse leaves 0; CostChara
				// turns the base cost into the price for the current count.
				double.TryParse( VelriNex.App.chara[VelriNex.App.selectPopupCharaID][2] , out cost );
				double.TryParse( VelriNex.App.chara[VelriNex.App.selectPopupCharaID][3] , out up );

				cost = VelriNex.Calc.CostChara( cost , num, VelriNex.App.selectPopupCharaID );

				sb.AppendLine( VelriNex.App.Rep( VelriNex.App.chara[VelriNex.App.selectPopupCharaID][8] )
							.Replace( "%charaSpeed%" , string.Empty+NumberUtility.FormatUnit( VelriNex.App.charaSpeed[VelriNex.App.selectPopupCharaID] , 2 , false ) )
							.Replace( "%chara_cost%" , string.Empty+NumberUtility.FormatUnit( cost , 2 , false ) )
							.Replace( "%chara_have%" , string.Empty+num )
							.Replace( "%chara_title%", string.Empty+title[evo] )
				);
			}

			uText.text = sb.ToString();
		}
	}
}

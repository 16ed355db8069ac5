/*
 * Builds the status panel's right text from a localized template. Placeholders that don't change
 * are filled once in Start, and the running totals are filled every frame.
 */
using UnityEngine;
using VelriNex;
using UnityEngine.UI;

// ステータスの右テキスト
public class StatusRightText : MonoBehaviour {
	private string textR;


	private Text uiText;

    void Start ()
    {
        uiText = GetComponent<Text> ();
        textR = App.GetLang ("status_text_R").Replace ("%newline%", System.Environment.NewLine);
        textR = textR.Replace ("%firstTimePlay%", App.firstTimePlay);
    }

	void Update () {
		// The local copy keeps the placeholders in the field, so each frame replaces them anew
		// instead of working on text already filled in.
		string textR = this.textR; // 毎フレーム元の文から置き換える
		// The large totals go through NumberUtility.FormatUnit with 2 as its second argument; the
		// plain counts below are shown as integers.
		textR = textR.Replace("%ruikeiProd%", NumberUtility.FormatUnit(App.ruikeiProd, 2));
		textR = textR.Replace("%highProd%", NumberUtility.FormatUnit(App.highProd, 2));

		textR = textR.Replace("%ruikeiDamage%", NumberUtility.FormatUnit(App.ruikeiDamage, 2));

		textR = textR.Replace("%touchRuikeiDamage%", NumberUtility.FormatUnit(App.touchRuikeiDamage, 2));

		textR = textR.Replace("%tapCnt%", "" + App.tapCnt);
		textR = textR.Replace("%enemyEncountCnt%", "" + App.enemyEncountCnt);
		textR = textR.Replace("%winCnt%", "" + App.winCnt);
		textR = textR.Replace("%loseCnt%", "" + App.loseCnt);

		uiText.text = textR;
	}
}

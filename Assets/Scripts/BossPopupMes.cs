/*
 * Sets this TextMesh to the localized boss message for the character one ID below the selected
 * popup character, passed through Rep.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossPopupMes : MonoBehaviour {

	TextMesh uText;

    void Start () {
		uText = GetComponent<TextMesh>();
		uText.text = VelriNex.App.Rep( VelriNex.App.GetLang("boss_popup_mes_"+(VelriNex.App.selectPopupCharaID-1) ) );
    }
}

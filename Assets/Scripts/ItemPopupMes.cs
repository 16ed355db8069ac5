/*
 * Builds the item popup text once in Start. The first line is column 6 of the selected item's
 * data, and the second is column 8 when the item's count equals ConstValue.COST_NONE, otherwise
 * column 7, each passed through App.Rep.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using VelriNex;

public class ItemPopupMes : MonoBehaviour
{
    private TextMesh uText;

    // Use this for initialization
	void Start ()
    {
        uText = GetComponent<TextMesh>();
        UpdateItemPopupMes();
	}

    private void UpdateItemPopupMes()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine(App.Rep(App.item[App.selectPopupItemID][6]));

        if (App.itemNum[App.selectPopupItemID] == ConstValue.COST_NONE)
        {
            builder.AppendLine(App.Rep(App.item[App.selectPopupItemID][8]));
        }
        else
        {
            builder.AppendLine(App.Rep(App.item[App.selectPopupItemID][7]));
        }
        uText.text = builder.ToString();
    }
}

using UnityEngine;
using VelriNex;

public class ProdCounter : MonoBehaviour
{
    private TextMesh tm;

	// Use this for initialization
    void Start()
    {
        tm = GetComponent<TextMesh>();
    }

    // Update is called once per frame
    void Update()
    {
        if (App.isLoadingAnim) return;
        tm.text = string.Format("金 {0:N}", NumberUtility.FormatUnit(App.prod, 3));
    }
}

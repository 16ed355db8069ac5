/*
 * Shows this object only when the server binding "admode_iab" equals "1" and deactivates it
 * otherwise; the check runs once in Start, so a later change to the binding is not picked up.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class IABButtonInvisible : MonoBehaviour
{
    SpriteRenderer sr;
    BoxCollider2D bc;
    Image uiImage;
    Button btButton;

	// Use this for initialization
	void Start ()
    {
        sr = GetComponent<SpriteRenderer>();
        bc = GetComponent<BoxCollider2D>();
        uiImage = GetComponent<Image>();
        btButton = GetComponent<Button>();
        if (Server.GetBind("admode_iab") == "1")
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
	}
}

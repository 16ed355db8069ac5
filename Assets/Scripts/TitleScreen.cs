/*
 * Keeps the title sprite across scene loads until App.isInit is set, then fades it out and
 * destroys it after two seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class TitleScreen : MonoBehaviour
{
    SpriteRenderer sr;
    float alpha;
    bool isDisappear;
    float timer;

	// Use this for initialization
	void Start ()
    {
        DontDestroyOnLoad(this.gameObject);

        isDisappear = false;
        alpha = 1.0f;
        sr = GetComponent<SpriteRenderer>();
        sr.color = new Color(1f, 1f, 1f, alpha);
 	}
	
	// Update is called once per frame
	void Update ()
    {
        if (App.isInit)
        {
            isDisappear = true;
        }

        if (!isDisappear) return;

        timer += Time.deltaTime;
        if (timer > 2.0f)
        {
            Destroy(this.gameObject);
        }
        // Alpha falls by one third per second; e.g. at 1.5 s it is 0.5, and it is near 0.33 when
        // the object is destroyed.
        sr.color = new Color(1f, 1f, 1f, (alpha - timer / 3.0f) / 1.0f);
	}
}

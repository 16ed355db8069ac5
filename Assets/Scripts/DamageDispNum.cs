/*
 * Animates a reusable damage number: each enable resets it, then for one second it drifts upward
 * with decaying speed and fades before deactivating itself.
 */
using UnityEngine;
using VelriNex;
using UnityEngine.UI;

public class DamageDispNum : MonoBehaviour {
	Text uiText;
	float timer;
	float vy;
	float ay;

	static int dispcnt = 0;

	void OnEnable() {
		if ( uiText == null ) {
			uiText = GetComponent<Text>();
		}
		vy = 2.4f;
		ay = 0.9f;
		//1秒
		timer = 1.0f;
	}

	void Update () {
	   if ( timer > 0 ) {
			timer -= Time.deltaTime;

			Vector3 pos = transform.localPosition;
			// Speed is multiplied by 0.9 every frame, so the decay is per frame, not per second;
			// alpha equals the remaining time.
			vy *= ay;
			transform.localPosition = new Vector3( pos.x , pos.y + Time.deltaTime * vy , pos.z);

			uiText.color = new Color( uiText.color.r , uiText.color.g , uiText.color.b , timer / 1.0f);
	   } else {
		   gameObject.SetActive( false );
	   }
	}
}

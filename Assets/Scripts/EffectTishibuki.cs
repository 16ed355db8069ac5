/*
 * Limits Tishibuki effects with a shared counter: a new one destroys itself once the counter
 * exceeds ten, and AnimEnd decrements it.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectTishibuki : MonoBehaviour {

    static int tishibukiCnt = 0;

    void Start(){
        if(tishibukiCnt>10)
        {
            Destroy(gameObject);
            return;
        }
        tishibukiCnt++;
    }

	void AnimEnd() {
        tishibukiCnt--;
		Destroy( gameObject );
	}
}

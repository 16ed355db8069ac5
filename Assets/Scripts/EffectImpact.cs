/*
 * Destroys this effect object when AnimEnd is invoked, so each instance removes itself.
 */
using VelriNex;
using UnityEngine;

public class EffectImpact : MonoBehaviour {
    void AnimEnd() {
        GameObject.Destroy(gameObject);
    }
}

/*
 * Fades a white hit sprite out over half a second after each enable, then deactivates it.
 */
using UnityEngine;

public class EffectHit : MonoBehaviour
{
    private SpriteRenderer sr;
    float timer = 0;

    void OnEnable()
    {
        if( sr == null )
        {
            sr = GetComponent<SpriteRenderer>();
        }
        sr.color = new Color( 1, 1, 1, 1 );
        timer = 0.5f;
    }

    void Update()
    {
        if( timer > 0 )
        {
            timer -= Time.deltaTime;

            // Alpha follows the time left, so at a timer of 0.25 the sprite is half transparent.
            sr.color = new Color( 1, 1, 1, Mathf.Clamp01( timer / 0.5f ) );
        }
        else
        {
            gameObject.SetActive( false );
        }
    }
}

/*
 * Swaps a character's material texture for images loaded from a per-character resource folder;
 * SetSpriteID must run before ChangeSprite.
 */
using UnityEngine;

public class SpriteChangerForAnim : MonoBehaviour
{
    private Renderer renderer;

    /// <summary>
    /// キャラのID
    /// </summary>
    private int id;

    public void SetSpriteID( int n )
    {
        renderer = GetComponent<Renderer>();
        renderer.material.mainTexture = null;

        id = n;
    }

    public void ChangeSprite( string path )
    {
        // An ID of 0 leaves the texture cleared by SetSpriteID.
        if( id == 0 ) { return; }

        renderer.material.mainTexture = Resources.Load( "Image/chara/" + id + "/" + path ) as Texture;
    }
}

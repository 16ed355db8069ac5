/*
 * Lights the story button and enables its collider when column 2 of the current stage's data is
 * non-empty; otherwise it blacks the button out and disables the collider. The check runs once in
 * Start.
 */
using UnityEngine;
using VelriNex;

public class StoryButton : MonoBehaviour
{
    private SpriteRenderer sr;
    private BoxCollider2D bc2d;

	// Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        bc2d = GetComponent<BoxCollider2D>();
        if (App.stagedata[App.stage][2] != string.Empty)
        {
            sr.color = new Color(1f, 1f, 1f, 1f);
            bc2d.enabled = true;
        }
        else
        {
            sr.color = new Color(0f, 0f, 0f, 1f);
            bc2d.enabled = false;
        }
    }
}

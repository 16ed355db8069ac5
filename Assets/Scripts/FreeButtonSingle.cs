/*
 * The opposite of FreeButtonDouble: removes this button when IsOpenWallCheck returns true.
 */
using UnityEngine;

public class FreeButtonSingle : MonoBehaviour
{
    void Start()
    {
        if ( AD_NoahManager.instance.IsOpenWallCheck())
        {
            Destroy(this.gameObject);
                return;
        }
    }
}

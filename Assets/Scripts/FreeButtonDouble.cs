/*
 * Removes this button unless AD_NoahManager's IsOpenWallCheck returns true.
 */
using UnityEngine;
using VelriNex;

public class FreeButtonDouble : MonoBehaviour
{
    void Start()
    {
        if (!AD_NoahManager.instance.IsOpenWallCheck())
        { 
            Destroy(this.gameObject);
            return;
        }
    }
}

/*
 * Keeps the object active only when the localized is_debug setting is "1".
 */
using UnityEngine;

public class DebugTool : MonoBehaviour
{
    void Start()
    {
        Debug.Log( "Debug Tool is_debug:" + VelriNex.App.GetLang( "is_debug" ) );
        gameObject.SetActive( VelriNex.App.GetLang( "is_debug" ) == "1" );
    }
}

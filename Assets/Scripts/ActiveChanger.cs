/*
 * Shows the object only when the server binding for key equals value.
 */
using UnityEngine;

public class ActiveChanger : MonoBehaviour
{
    public string key;
    public string value;

    void Start()
    {
        gameObject.SetActive(VelriNex.Server.GetBind(key) == value);
    }
}

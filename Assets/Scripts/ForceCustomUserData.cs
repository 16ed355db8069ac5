/*
 * A component with an empty Start and Update; it adds no behavior.
 */
using UnityEngine;

public class ForceCustomUserData : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}

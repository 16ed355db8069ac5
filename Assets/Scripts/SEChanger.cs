using UnityEngine;
using UnityEngine.UI;
using VelriNex;

public class SEChanger : MonoBehaviour
{
    Slider uislider;

	// Use this for initialization
    void Start()
    {
    }

    void Init()
    {
        if (uislider != null) return;
        uislider = GetComponent<Slider>();
        uislider.value = SoundManager.instance.volume.SE;
    }
    // Update is called once per frame
    void Update()
    {
        Init();
        SoundManager.instance.volume.SE = uislider.value;
    }
}

/*
 * Renders App.floor as three digit sprites on child objects named "100", "10" and "1", redrawing
 * only when the floor value changes. Init lazily builds the child lookup and loads the ten digit
 * sprites on first use, so UpdateFloorCount works whether it is first reached from Start or
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;
using VelriNex;

public class FloorCounter : MonoBehaviour
{
    private long floor;
    Dictionary<string, SpriteRenderer> sr = null;
    Sprite[] sprite = null;

	// Use this for initialization
    void Start()
    {
        floor = App.floor;
        UpdateFloorCount();
    }

    // Update is called once per frame
    void Update()
    {
        if (floor == App.floor) return;
        floor = App.floor;
        UpdateFloorCount();
    }

    void Init()
    {
        // This guard makes initialisation run once; two children with the same name would make
        // Dictionary.Add throw.
        if (sr != null) return;

        sr = new Dictionary<string, SpriteRenderer>();
        foreach (Transform child in this.transform)
        {
            sr.Add(child.gameObject.name, child.gameObject.GetComponent<SpriteRenderer>());
        }
        sprite = new Sprite[10];
        sprite[0] = Resources.Load<Sprite>("Image/UI/0");
        sprite[1] = Resources.Load<Sprite>("Image/UI/1");
        sprite[2] = Resources.Load<Sprite>("Image/UI/2");
        sprite[3] = Resources.Load<Sprite>("Image/UI/3");
        sprite[4] = Resources.Load<Sprite>("Image/UI/4");
        sprite[5] = Resources.Load<Sprite>("Image/UI/5");
        sprite[6] = Resources.Load<Sprite>("Image/UI/6");
        sprite[7] = Resources.Load<Sprite>("Image/UI/7");
        sprite[8] = Resources.Load<Sprite>("Image/UI/8");
        sprite[9] = Resources.Load<Sprite>("Image/UI/9");
    }

    void UpdateFloorCount()
    {
        Init();

        // Digits above the hundreds are dropped; e.g. floor 1234 shows 2, 3 and 4.
        long hundreds = (floor / 100) % 10;
        long tens = ((floor - (hundreds * 100)) / 10) % 10;
        long ones = floor % 10;
        // Each key must match a child name, or the lookup throws KeyNotFoundException.
        sr["100"].sprite = sprite[hundreds];
        sr["10"].sprite = sprite[tens];
        sr["1"].sprite = sprite[ones];
    }
}

/*
 * Turns left mouse or touch input into button events on 2D colliders. On press it raycasts through
 * the pointer, keeps the hit with the smallest z as obj and fires OnButtonDown. While the button
 * is held it fires OnButtonOn; otherwise it fires OnButtonOff every frame. On release it fires
 * OnButtonUp only if the pointer is still over the same object. obj is the only state carried
 * between frames, and the object destroys itself in any scene other than "Start" or "Title".
 */
using UnityEngine;
using System;

public class InputManager2 : MonoBehaviour
{
    public static InputManager2 instance = null;

    private string objectName = "InputManager";

    public GameObject obj;
    public Action<GameObject> OnButtonDown;
    public Action<GameObject> OnButtonUp;
    public Action<GameObject> OnButtonOn;
    public Action OnButtonOff;
	/// <summary>
	/// Unlike the other managers, this one does not call DontDestroyOnLoad; the surviving instance
	/// is renamed to "InputManager".
	/// </summary>
	void Start()
	{
		if (instance != null)
		{
			Destroy(this.gameObject);
			return;
		}
		instance = this;
		this.gameObject.name = objectName;
	}
	void Update()
	{
		// Destroy takes effect at the end of the frame, so the rest of this Update still runs once
		// after the check fails.
		if(Application.loadedLevelName != "Start" && Application.loadedLevelName != "Title")
		{
			Destroy(this.gameObject);
		}
        if (Input.GetMouseButtonDown(0))
        {
            // Cleared on every press, so a press that hits nothing leaves nothing selected.
            obj = null;

            // クリック座標に向けてRayを飛ばす
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // Rayを飛ばし、Hitした情報を代入
            RaycastHit2D[] hit = Physics2D.RaycastAll(ray.origin, ray.direction, 10);

            // Hitしたかどうかの判定
            for (int i = 0; i < hit.Length; i++)
            {
                if (hit[i])
                {
                    if (obj != null)
                    {
                        // The current pick is kept when its z is lower or equal, so ties go to the
                        // hit that came earlier in the array.
                        if (obj.transform.position.z <= hit[i].transform.position.z)
                        {
                            continue;
                        }
                    }
                    obj = hit[i].collider.gameObject;
                }
            }
            if (obj)
            {
                if(OnButtonDown != null)
                {
                    OnButtonDown(obj);
                }
            }

        }
        if (Input.GetMouseButton(0))
        {
            if (obj != null)
            {
                if (OnButtonOn != null)
                {
                    OnButtonOn(obj);
                }
            }
        }
        else
        {
            // Fires every frame the button is not held, not only once on release.
            if (OnButtonOff != null)
            {
                OnButtonOff();
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (obj)
            {
                // クリック座標に向けてRayを飛ばす
                var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                // Rayを飛ばし、Hitした情報を代入
                RaycastHit2D[] hit = Physics2D.RaycastAll(ray.origin, ray.direction, 10);

                // Hitしたかどうかの判定
                for (int i = 0; i < hit.Length; i++)
                {
                    if (hit[i])
                    {
                        // A release over a different object fires no OnButtonUp, and obj is
                        // cleared either way below.
                        if (obj == hit[i].collider.gameObject)
                        {
                            if (OnButtonUp != null)
                            {
                                OnButtonUp(obj);
                            }
                        }
                    }
                }
                obj = null;
            }
        }

	}
}

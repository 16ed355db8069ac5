/*
 * Shows a shared busy indicator and pauses time while any caller has a request open. Each Show
 * adds the caller's object to a list; when the indicator is inactive it is switched on and paused
 * through a TimePauser, built once from the ManagerManager object and this one. Hide resumes once
 * the list is empty, and Update drops destroyed callers.
 */
using System.Collections.Generic;
using UnityEngine;

public class IndicatorManager : MonoBehaviour {

    public static IndicatorManager instance = null;

    public GameObject indicator;

    private TimePauser timePauser;
    private List<GameObject> requestList = new List<GameObject>();
    // Use this for initialization
    void Start()
    {
        if(instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        indicator.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
        if (requestList.Count <= 0)
        {
            indicator.SetActive(false);
            return;
        }
        foreach (var go in requestList)
        {
            if (go == null)
            {
                // Destroyed objects compare equal to null in Unity, so Hide(null) removes all of
                // them at once; breaking stops iterating a changed list.
                Hide(null);
                break;
            }
            else
            {
                Debug.Log("list:" + (go == null ? null : go.name));
            }
            
        }
	}

    public bool ContainsObj(GameObject obj)
    {
        return requestList.Contains(obj);
    }
    public void Show(GameObject obj)
    {
        // One object may be added more than once; a single Hide for it removes every entry.
        requestList.Add(obj);
        if (timePauser == null)
        {
            timePauser = new TimePauser(new GameObject[] { GameObject.Find("ManagerManager"), gameObject });
        }

        if (!indicator.activeSelf)
        {
            indicator.SetActive(true);
            timePauser.Pause();
        }
        
    }
    public void Hide(GameObject obj)
    {
        if (requestList.Count <= 0)
        {
            return;
        }
        foreach (var go in requestList)
        {
            Debug.Log("list:" + (go == null ? null : go.name));
        }
        requestList.RemoveAll(go => go == obj);
        if(requestList.Count <= 0 && indicator.activeSelf)
        {
            indicator.SetActive(false);
            timePauser.Resume();

        }
    }
}

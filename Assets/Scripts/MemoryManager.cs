/*
 * A persistent singleton named "MemoryManager" whose DidReceiveMemoryWarning logs the message,
 * forces a garbage collection and then unloads unused assets.
 */
using UnityEngine;
using VelriNex;

public class MemoryManager : MonoBehaviour {

	public static MemoryManager instance = null;
	public void Start()
    {
		if (instance != null)
        {
			Destroy(this.gameObject);
			return;
		}
		instance = this;
        DontDestroyOnLoad(this.gameObject);
		this.gameObject.name = "MemoryManager";
    }
    public void DidReceiveMemoryWarning(string message)
    {
        Debug.Log("" + message);
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

}

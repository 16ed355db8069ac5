/*
 * A fixed-size pool that never grows. Awake fills it from the children when none are assigned,
 * GetInstance activates and returns the first inactive entry (null when all are active), and
 * DeleteAll deactivates every entry.
 */
using UnityEngine;

//使い回すオブジェクトの置き場(poolsが空なら子をそのまま使う)
public class UtilPrefabPool : MonoBehaviour {

	public GameObject[] pools;

	void Awake(){
		if (pools.Length == 0){
			pools = new GameObject[transform.childCount];
			for (int i = 0; i < pools.Length; i++){
				pools[i] = transform.GetChild(i).gameObject;
			}
		}
	}

	//空いているものを有効にして返す(なければnull)
	public GameObject GetInstance(){
		foreach (GameObject obj in pools){
			if (!obj.activeSelf){
				obj.SetActive(true);
				return obj;
			}
		}
		return null;
	}

	//すべて空きに戻す
	public void DeleteAll(){
		foreach (GameObject obj in pools){
			obj.SetActive(false);
		}
	}
}

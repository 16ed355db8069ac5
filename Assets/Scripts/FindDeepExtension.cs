/*
 * Depth-first search of descendants by name that returns the first match in child order, testing
 * each child before its own subtree. Unless includeInactive is set, an inactive child is skipped
 * together with everything under it. The starting object itself is never tested.
 */
using UnityEngine;

//子孫から名前で探す(見つからなければnull)
public static class FindDeepExtension {

	public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = false){
		return self.transform.FindDeep(name, includeInactive);
	}

	public static GameObject FindDeep(this Transform self, string name, bool includeInactive = false){
		foreach (Transform child in self){
			if (!includeInactive && !child.gameObject.activeSelf){
				continue;
			}
			if (child.name == name){
				return child.gameObject;
			}
			GameObject obj = child.FindDeep(name, includeInactive);
			if (obj != null){
				return obj;
			}
		}
		return null;
	}
}

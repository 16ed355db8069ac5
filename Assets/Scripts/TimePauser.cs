/*
 * Pause disables every enabled MonoBehaviour in the scene except UnityEngine.UI components and
 * those on or under a keep object (IsKeep walks up the parents), and remembers each one. Resume
 * re-enables only the remembered components that still exist and then forgets them, so components
 * already disabled before Pause stay disabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//シーン上のMonoBehaviourを止める(keepの下とUIの部品は止めない)
public class TimePauser {

	private GameObject[] keep;
	private List<MonoBehaviour> paused = new List<MonoBehaviour>();

	public TimePauser(GameObject[] keep){
		this.keep = keep;
	}

	public void Pause(){
		foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()){
			if (!mb.enabled || mb.GetType().Namespace == "UnityEngine.UI" || IsKeep(mb.transform)){
				continue;
			}
			mb.enabled = false;
			paused.Add(mb);
		}
	}

	public void Resume(){
		foreach (MonoBehaviour mb in paused){
			if (mb != null){
				mb.enabled = true;
			}
		}
		paused.Clear();
	}

	bool IsKeep(Transform t){
		for (; t != null; t = t.parent){
			if (Array.IndexOf(keep, t.gameObject) >= 0){
				return true;
			}
		}
		return false;
	}
}

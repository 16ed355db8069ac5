// Stand-in for Unity's Component, Behaviour and MonoBehaviour (engine not available here)
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		// on: enabled; awoken: Awake called; live: OnEnable called (and no OnDisable since); started: Start called
		internal bool on = true, awoken, live, started;

		public bool enabled
		{
			get { return on; }
			set { if (on == value) return; on = value; Engine.Sync(this); }
		}
	}

	/// <summary>
	/// Unlike Unity's MonoBehaviour, this one has only StartCoroutine taking an IEnumerator: there
	/// is no StopCoroutine, Invoke or string-named coroutine.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}
}

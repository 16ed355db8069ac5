// Stand-in for Unity's GameObject: components, activation, Find by name/path/tag, SendMessage (engine not available here)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true, keep;
		public string tag { get; set; }
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			transform = new Transform();
			Attach(transform);
			Engine.roots.Add(this);
		}

		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && (transform.par == null || transform.par.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			Engine.Refresh(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			if (c is Behaviour) Engine.behaviours.Add((Behaviour)c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Serializer.Defaults(c, 0);
			Attach(c);
			Engine.Sync(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)Engine.InChildren(this, typeof(T)); }

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.par)
			{
				var c = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent(typeof(T)) : null;
				if (c != null) return (T)(object)c;
			}
			return default(T);
		}

		public static GameObject Find(string name) { return Engine.Find(name, false); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined in the project gives null here, and an empty array in
			// FindGameObjectsWithTag, unlike Unity, which throws a UnityException.
			foreach (var g in Engine.Walk(false)) if (g.tag == tag) return g;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.Walk(false).FindAll(g => g.tag == tag).ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			if (activeInHierarchy)
				foreach (var c in comps.ToArray())
				{
					var m = c is MonoBehaviour ? Engine.Method(c.GetType(), methodName) : null;
					if (m == null) continue;
					found = true;
					Engine.Run(c, m, value);
				}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}
	}
}

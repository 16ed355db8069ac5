// Stand-in for Unity's UnityEngine.Object: names, destroyed objects equal null, Destroy/Instantiate (engine not available here)
namespace UnityEngine
{
	public class Object
	{
		internal bool dead;
		string objName = "";

		public virtual string name { get { return objName; } set { objName = value; } }

		static bool Gone(Object o) { return ReferenceEquals(o, null) || o.dead; }
		public static implicit operator bool(Object o) { return !Gone(o); }
		public static bool operator ==(Object a, Object b) { return Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return dead ? "null" : name + " (" + GetType().FullName + ")"; }

		internal Object Copy() { return (Object)MemberwiseClone(); }

		// the object goes at the end of the frame
		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static Object Instantiate(Object original) { return Engine.Clone(original); }

		// components of active objects in the scene
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new System.Collections.Generic.List<T>();
			foreach (var g in Engine.Walk(false)) foreach (var c in g.comps) if (c is T) list.Add((T)(Object)c);
			return list.ToArray();
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var g = target is Component ? ((Component)target).gameObject : target as GameObject;
			// Unity warns that DontDestroyOnLoad works only for root objects or components on
			// them; this stub sets keep on any object, parented or not.
			if (g != null) g.keep = true;
		}
	}
}

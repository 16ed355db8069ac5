// Stand-in for Unity's Transform: parent and children, position = parent position + localPosition (engine not available here)
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform par;
		internal readonly List<Transform> kids = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; }

		internal Transform() { localScale = new Vector3(1, 1, 1); }

		public Vector3 position
		{
			// In this stub the world position only adds the parent's position and ignores parent
			// rotation and scale, unlike Unity, which applies the parent's full transform.
			get { return par == null ? localPosition : par.position + localPosition; }
			set { localPosition = par == null ? value : value - par.position; }
		}

		public Transform parent { get { return par; } set { SetParent(value); } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, par)) return;
			var pos = position;
			if (par != null) par.kids.Remove(this); else Engine.roots.Remove(go);
			par = p;
			if (p != null) p.kids.Add(this); else Engine.roots.Add(go);
			if (worldPositionStays) position = pos;
			Engine.Refresh(go);
		}

		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index) { return kids[index]; }

		// path of child names; inactive children too
		public Transform Find(string name)
		{
			var t = this;
			foreach (var s in name.Split('/'))
			{
				t = t.kids.Find(k => k.name == s);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public void SetAsLastSibling()
		{
			var list = par != null ? par.kids : null;
			if (list == null) return;
			list.Remove(this);
			list.Add(this);
		}

		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
	}
}

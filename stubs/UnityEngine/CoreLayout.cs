// Stand-in for Unity's scene and prefab files: reads the plain layout files of Assets/Scenes and Assets/Resources (engine not available here)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	static class Layout
	{
		/// <summary>
		/// Non-public fields and, in Set, writable properties are included, so a layout can set
		/// members Unity would not serialize, such as a private field without SerializeField or any
		/// property.
		/// </summary>
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		class Node { public GameObject go; public int indent; public List<string[]> fields = new List<string[]>(); }

		// builds the file's objects under `under` (null: the scene); returns its roots, not yet awake
		internal static List<GameObject> Build(string file, Transform under)
		{
			var nodes = new List<Node>();
			var stack = new List<Node>();
			var made = new List<GameObject>();
			Engine.hold++;
			try
			{
				foreach (var raw in File.ReadAllLines(file))
				{
					var t = raw.Trim();
					if (t == "" || t.StartsWith("#")) continue;
					int indent = raw.Length - raw.TrimStart().Length;
					while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
					if (t[0] == '.')
					{
						int eq = t.IndexOf('=');
						if (stack.Count > 0 && eq > 0) stack[stack.Count - 1].fields.Add(new[] { t.Substring(1, eq - 1).Trim(), t.Substring(eq + 1).Trim() });
						continue;
					}
					int colon = t.IndexOf(':');
					string head = (colon < 0 ? t : t.Substring(0, colon)).Trim(), tag = null;
					if (head.EndsWith("]") && head.LastIndexOf('[') > 0)
					{
						int b = head.LastIndexOf('[');
						tag = head.Substring(b + 1, head.Length - b - 2).Trim();
						head = head.Substring(0, b).Trim();
					}
					var go = new GameObject(head);
					if (tag != null) go.tag = tag;
					go.transform.SetParent(stack.Count > 0 ? stack[stack.Count - 1].go.transform : under, false);
					if (stack.Count == 0) made.Add(go);
					if (colon >= 0)
						foreach (var cn in t.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
						{
							var ct = FindType(cn);
							if (ct == null) Debug.LogError("Layout " + file + ": no component " + cn);
							else if (ct != typeof(Transform)) go.AddComponent(ct);
						}
					var n = new Node { go = go, indent = indent };
					nodes.Add(n);
					stack.Add(n);
				}
				foreach (var n in nodes)
					foreach (var f in n.fields)
					{
						try { Set(n.go, f[0], f[1], made); }
						catch (Exception e) { Debug.LogError("Layout " + file + ": " + n.go.name + "." + f[0] + ": " + e.Message); }
					}
			}
			finally { Engine.hold--; }
			return made;
		}

		// a component class by name from any loaded assembly (the game's too)
		internal static Type FindType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			if (types.Count == 0) try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all;
				try { all = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { all = e.Types; }
				catch (Exception) { continue; }
				foreach (var x in all)
					if (x != null && (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x)) { found = x; break; }
				if (found != null) break;
			}
			return types[name] = found;
		}

		static void Set(GameObject go, string name, string value, List<GameObject> roots)
		{
			if (name == "active") { go.self = value == "true"; return; }
			foreach (var c in go.comps)
				for (var t = c.GetType(); t != null; t = t.BaseType)
				{
					var f = t.GetField(name, Members);
					var p = f == null ? t.GetProperty(name, Members) : null;
					if (f == null && p == null) continue;
					var ft = f != null ? f.FieldType : p.PropertyType;
					if (IsEvent(ft))
					{
						var ev = f != null ? f.GetValue(c) : p.GetValue(c, null);
						if (ev == null)
						{
							ev = Activator.CreateInstance(ft);
							if (f != null) f.SetValue(c, ev); else p.SetValue(c, ev, null);
						}
						Bind(ev, value, go, roots);
						return;
					}
					if (p != null && !p.CanWrite) continue;
					var v = Convert(value, ft, roots);
					if (f != null) f.SetValue(c, v); else p.SetValue(c, v, null);
					return;
				}
			Debug.LogError("Layout: " + go.name + " has no field " + name);
		}

		static bool IsEvent(Type t)
		{
			for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events" && t.Name.StartsWith("UnityEvent")) return true;
			return false;
		}

		// `PATH.Method` or `PATH.Method arg`; a PATH starting with "/" is looked up in the scene at call time
		static void Bind(object ev, string value, GameObject self, List<GameObject> roots)
		{
			string call = value, arg = null;
			int sp = value.IndexOf(' ');
			if (sp > 0) { call = value.Substring(0, sp); arg = value.Substring(sp + 1).Trim(); }
			int dot = call.LastIndexOf('.');
			string path = dot < 0 ? "" : call.Substring(0, dot);
			var lc = new LayoutCall { method = call.Substring(dot + 1), arg = arg };
			if (path.StartsWith("/")) lc.find = path.Substring(1);
			else lc.target = path == "" ? self : Resolve(path, roots);
			var add = ev.GetType().GetMethod("AddListener");
			var pt = add.GetParameters()[0].ParameterType;
			var mi = pt.IsGenericType ? typeof(LayoutCall).GetMethod("Invoke1").MakeGenericMethod(pt.GetGenericArguments()) : typeof(LayoutCall).GetMethod("Invoke0");
			add.Invoke(ev, new object[] { Delegate.CreateDelegate(pt, lc, mi) });
		}

		// a path from the file's roots (or inside its first root); "/PATH" or no file: the scene
		static GameObject Resolve(string path, List<GameObject> roots)
		{
			GameObject g = null;
			if (roots == null || path.StartsWith("/")) g = Host.Find(path.TrimStart('/'));
			else
			{
				var segs = path.Split('/');
				foreach (var r in roots)
				{
					if (r.name != segs[0]) continue;
					var t = segs.Length == 1 ? r.transform : r.transform.Find(path.Substring(segs[0].Length + 1));
					if (t != null) { g = t.gameObject; break; }
				}
				if (g == null && roots.Count > 0)
				{
					var t = roots[0].transform.Find(path);
					if (t != null) g = t.gameObject;
				}
			}
			if (g == null) Debug.LogError("Layout: no object " + path);
			return g;
		}

		internal static object Convert(string s, Type t, List<GameObject> roots)
		{
			if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
			if (t == typeof(string) || t == typeof(object)) return s.Replace("\\n", "\n");
			if (t == typeof(bool)) return s == "true";
			if (t.IsEnum) return Enum.Parse(t, s, true);
			if (t.IsPrimitive) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
			bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
			if (t.IsArray || list)
			{
				var et = list ? t.GetGenericArguments()[0] : t.GetElementType();
				var items = s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				var a = Array.CreateInstance(et, items.Length);
				for (int i = 0; i < items.Length; i++) a.SetValue(Convert(items[i].Trim(), et, roots), i);
				if (!list) return a;
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in a) l.Add(x);
				return l;
			}
			if (t == typeof(GameObject)) return Resolve(s, roots);
			if (typeof(Component).IsAssignableFrom(t) || t.IsInterface)
			{
				var g = Resolve(s, roots);
				return g == null ? null : g.GetComponent(t);
			}
			// Unlike a Unity scene, which refers to assets directly, an asset-typed field here is
			// loaded from Resources by the path written in the layout.
			if (typeof(Object).IsAssignableFrom(t)) return Resources.Load(s, t);
			if (t.IsValueType)
			{
				object v = Activator.CreateInstance(t);
				var fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
				var parts = s.Split(',');
				for (int i = 0; i < parts.Length && i < fs.Length; i++) fs[i].SetValue(v, Convert(parts[i].Trim(), fs[i].FieldType, roots));
				return v;
			}
			return null;
		}
	}

	// a button/event binding from a layout file; copied along with its event by Instantiate
	class LayoutCall
	{
		internal GameObject target;
		internal string find, method, arg;

		internal LayoutCall Copy(Dictionary<Object, Object> map)
		{
			var c = (LayoutCall)MemberwiseClone();
			Object m;
			if (target != null && map.TryGetValue(target, out m)) c.target = (GameObject)m;
			return c;
		}

		public void Invoke0() { Call(null); }
		public void Invoke1<T>(T value) { Call(value); }

		void Call(object value)
		{
			var g = find != null ? GameObject.Find(find) : target;
			if (g == null) { Debug.LogError("Event: no object " + (find ?? "(destroyed)") + " for " + method); return; }
			// Unity's persistent listener is bound to one component and method; here the method is
			// looked up by name on the object's components each time the event fires, and a layout
			// argument, when given, replaces the event's value.
			Host.Invoke(g, method, arg ?? value);
		}
	}
}

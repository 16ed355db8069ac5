// Stand-in for Unity's player loop: lifecycle messages, destroy at frame end, scene loads, Find (engine not available here)
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal static string nextLevel;
		internal static int hold;   // >0 while a layout or a copy is put together: no Awake/OnEnable yet
		static GameObject holder;   // inactive, outside the scene: parent of Resources templates

		internal static void Reset()
		{
			foreach (var g in roots.ToArray()) Kill(g);
			roots.Clear(); behaviours.Clear(); routines.Clear(); doomed.Clear();
			nextLevel = null; hold = 0; holder = null;
		}

		// a message method (any access, also on base classes) with at most one parameter
		internal static MethodInfo Method(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			return byName[name] = m;
		}

		// calls like the engine does: an exception is logged, never thrown; an IEnumerator result runs as a coroutine
		internal static object Run(Component c, MethodInfo m, object arg)
		{
			var ps = m.GetParameters();
			object r = null;
			try
			{
				if (ps.Length == 1 && arg is string && ps[0].ParameterType != typeof(string) && ps[0].ParameterType != typeof(object))
					arg = Layout.Convert((string)arg, ps[0].ParameterType, null);
				r = m.Invoke(c, ps.Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
			catch (Exception e) { Debug.LogError(e); }
			// Any message that returns an IEnumerator runs as a coroutine here, Awake and Update
			// included; Unity does so for Start and event messages but not for Awake or Update.
			if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r);
			return r;
		}

		internal static void Message(Behaviour b, string name, object arg = null)
		{
			var m = Method(b.GetType(), name);
			if (m != null) Run(b, m, arg);
		}

		// brings one component's Awake/OnEnable/OnDisable in line with its object's state
		internal static void Sync(Component c)
		{
			var b = c as Behaviour;
			if (b == null || hold > 0 || b.dead) return;
			if (!b.awoken && b.go.activeInHierarchy) { b.awoken = true; Message(b, "Awake"); }
			bool want = b.awoken && b.on && !b.dead && b.go.activeInHierarchy;
			if (want != b.live) { b.live = want; Message(b, want ? "OnEnable" : "OnDisable"); }
		}

		internal static void Refresh(GameObject g)
		{
			if (hold > 0) return;
			foreach (var c in g.comps.ToArray()) Sync(c);
			foreach (var k in g.transform.kids.ToArray()) Refresh(k.gameObject);
		}

		internal static void Destroy(Object o)
		{
			if (!ReferenceEquals(o, null) && !doomed.Contains(o)) doomed.Add(o);
		}

		internal static void Flush()
		{
			while (doomed.Count > 0)
			{
				var list = doomed.ToArray();
				doomed.Clear();
				foreach (var o in list) Kill(o);
			}
		}

		internal static void Kill(Object o)
		{
			if (o.dead) return;
			var g = o as GameObject;
			var c = o as Component;
			if (g != null)
			{
				var t = g.transform;
				if (t.par != null) t.par.kids.Remove(t); else roots.Remove(g);
				KillTree(g);
			}
			else if (c != null)
			{
				// Destroying a Transform is silently ignored here, whereas Unity logs an error
				// that the Transform can't be destroyed.
				if (c is Transform) return;
				Bury(c);
				c.go.comps.Remove(c);
			}
			else o.dead = true;
		}

		static void KillTree(GameObject g)
		{
			foreach (var c in g.comps.ToArray()) Bury(c);
			foreach (var k in g.transform.kids.ToArray()) KillTree(k.gameObject);
			g.dead = true;
		}

		static void Bury(Component c)
		{
			var b = c as Behaviour;
			if (b != null)
			{
				if (b.live) { b.live = false; Message(b, "OnDisable"); }
				if (b.awoken) Message(b, "OnDestroy");
				behaviours.Remove(b);
			}
			c.dead = true;
		}

		// Instantiate: a live copy of the whole object, fields copied, references inside it pointing into the copy
		internal static Object Clone(Object o)
		{
			var comp = o as Component;
			var g = comp != null ? comp.go : o as GameObject;
			if (g == null)
			{
				var copy = o.Copy();
				copy.name = o.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root;
			hold++;
			try
			{
				root = Copy(g, null, map);
				root.transform.localPosition = g.transform.position;
				root.name = g.name + "(Clone)";
				foreach (var p in map)
					if (p.Key is Component && !(p.Key is Transform)) Serializer.CopyFields((Component)p.Key, (Component)p.Value, map);
			}
			finally { hold--; }
			Refresh(root);
			return comp != null ? map[comp] : root;
		}

		static GameObject Copy(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			var n = new GameObject(g.name);
			n.tag = g.tag;
			n.self = g.self;
			map[g] = n;
			map[g.transform] = n.transform;
			if (parent != null) n.transform.SetParent(parent, false);
			n.transform.localPosition = g.transform.localPosition;
			n.transform.localScale = g.transform.localScale;
			foreach (var c in g.comps.ToArray()) if (!(c is Transform)) map[c] = n.AddComponent(c.GetType());
			foreach (var k in g.transform.kids.ToArray()) Copy(k.gameObject, n.transform, map);
			return n;
		}

		// every object of the scene, depth first; any: inactive ones (and their children) too
		internal static List<GameObject> Walk(bool any)
		{
			var list = new List<GameObject>();
			foreach (var g in roots.ToArray()) Walk(g, any, list);
			return list;
		}

		static void Walk(GameObject g, bool any, List<GameObject> list)
		{
			if (!any && !g.self) return;
			list.Add(g);
			foreach (var k in g.transform.kids) Walk(k.gameObject, any, list);
		}

		// by name, or by path "A/B/C" (ancestors must match; a leading "/" starts at a root)
		internal static GameObject Find(string path, bool any)
		{
			bool rooted = path.StartsWith("/");
			var segs = path.Trim('/').Split('/');
			foreach (var g in Walk(any))
			{
				if (g.name != segs[segs.Length - 1]) continue;
				var t = g.transform;
				int i = segs.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.par;
					if (t == null || t.name != segs[i]) break;
				}
				if (i < 0 && (!rooted || t.par == null)) return g;
			}
			return null;
		}

		internal static Component InChildren(GameObject g, Type type)
		{
			if (!g.activeInHierarchy) return null;
			var c = g.GetComponent(type);
			if (c != null) return c;
			foreach (var k in g.transform.kids)
			{
				c = InChildren(k.gameObject, type);
				if (c != null) return c;
			}
			return null;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			c.stack.Push(routine);
			routines.Add(c);
			Step(c);
			return c;
		}

		// runs the coroutine up to its next wait
		static void Step(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Debug.LogError(x); more = false; }
				if (!more) { c.stack.Pop(); continue; }
				var y = e.Current;
				if (y is IEnumerator && !(y is WWW)) { c.stack.Push((IEnumerator)y); continue; }
				c.wait = y;
				if (y is WaitForSeconds) c.until = Time.clock + ((WaitForSeconds)y).seconds - 1e-6;
				return;
			}
			c.done = true;
		}

		static bool Ready(Coroutine c)
		{
			var w = c.wait;
			if (w is WaitForSeconds) return Time.clock >= c.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}

		internal static void Frame()
		{
			WWW.FinishPending(10000);
			Time.Advance();
			// a coroutine started during this frame goes on from the next one
			var running = routines.ToArray();
			Input.Begin();
			foreach (var b in behaviours.ToArray())
				if (!b.dead && !b.started && b.live) { b.started = true; Message(b, "Start"); }
			// Unity also sends FixedUpdate and OnGUI, which this loop never sends.
			foreach (var b in behaviours.ToArray())
				if (!b.dead && b.started && b.live) Message(b, "Update");
			foreach (var c in running)
			{
				if (c.done) continue;
				// The owner's state is only checked here, so an object deactivated and reactivated
				// in between keeps its coroutine; Unity stops an object's coroutines as soon as it
				// is deactivated.
				if (c.owner.dead || !c.owner.go.activeInHierarchy) c.done = true;
				else if (Ready(c)) Step(c);
			}
			routines.RemoveAll(c => c.done);
			foreach (var b in behaviours.ToArray())
				if (!b.dead && b.started && b.live) Message(b, "LateUpdate");
			Flush();
			while (nextLevel != null)
			{
				var name = nextLevel;
				nextLevel = null;
				LoadScene(name);
			}
		}

		// replaces every root not kept by DontDestroyOnLoad with the scene's layout
		internal static void LoadScene(string name)
		{
			var file = Path.Combine(Path.Combine(Host.AssetsRoot, "Scenes"), name + ".txt");
			if (!File.Exists(file)) { Debug.LogError("Level '" + name + "' couldn't be loaded: no " + file); return; }
			foreach (var g in roots.ToArray()) if (!g.keep) Kill(g);
			Application.loadedLevelName = name;
			foreach (var g in Layout.Build(file, null)) Refresh(g);
			Flush();
		}

		// a Resources prefab: built under the inactive holder, never awake, not in the scene
		internal static GameObject Template(string file)
		{
			if (holder == null || holder.dead)
			{
				holder = new GameObject("Resources");
				roots.Remove(holder);
				holder.self = false;
			}
			var made = Layout.Build(file, holder.transform);
			return made.Count > 0 ? made[0] : null;
		}

		internal static void Unload() { if (holder != null) holder.transform.kids.Clear(); }
	}
}

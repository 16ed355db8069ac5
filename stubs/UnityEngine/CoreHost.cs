// Stand-in for the Unity editor/player's own control: the host entry the Player and the tests drive (engine not available here)
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Host
	{
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> Opened = new List<string>();
		public static string AssetsRoot { get; private set; }

		static Host() { AssetsRoot = Path.GetFullPath("Assets"); }

		// destroys everything and starts over with these folders
		public static void Start(string assetsRoot, string dataPath)
		{
			Engine.Reset();
			Resources.Clear();
			Time.Reset();
			Input.Reset();
			asleep = false;
			AssetsRoot = Path.GetFullPath(assetsRoot);
			Application.persistentDataPath = Path.GetFullPath(dataPath);
			Directory.CreateDirectory(Application.persistentDataPath);
			Application.loadedLevelName = "";
			PlayerPrefs.Reload();
			lock (Log) Log.Clear();
			lock (Opened) Opened.Clear();
		}

		public static void LoadScene(string name) { Engine.LoadScene(name); }

		// a paused app runs no frames until it resumes
		static bool asleep;

		public static void Frame() { if (!asleep) Engine.Frame(); }

		public static void Run(float seconds, bool realtime = false)
		{
			// Unlike the player, frames are counted at a fixed 30 a second and run back to back
			// unless realtime is set, so Run(0.5f) runs 15 frames at once.
			int n = (int)Math.Round(seconds * 30);
			for (int i = 0; i < n; i++)
			{
				var start = DateTime.UtcNow;
				Frame();
				var left = 1000 / 30.0 - (DateTime.UtcNow - start).TotalMilliseconds;
				if (realtime && left > 0) Thread.Sleep((int)left);
			}
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			for (int i = 0; i < maxSeconds * 30; i++)
			{
				if (done()) return true;
				Frame();
			}
			return done();
		}

		// active objects first, then inactive ones
		public static GameObject Find(string path) { return Engine.Find(path, false) ?? Engine.Find(path, true); }

		public static void Point(GameObject obj) { Input.pointed = obj; }
		public static void Press() { Input.Press(); }
		public static void Release() { Input.Release(); }

		public static void Tap(GameObject obj)
		{
			Point(obj);
			Press();
			Frame();
			Release();
			Run(0.5f);
		}

		public static void Hold(GameObject obj, float seconds)
		{
			Point(obj);
			Press();
			Run(seconds);
			Release();
			Run(0.5f);
		}

		public static object Send(string path, string method, string arg)
		{
			var g = Find(path);
			if (g == null) { Debug.LogError("Send: no object " + path); return null; }
			return Invoke(g, method, arg);
		}

		// METHOD on the first component that has it; a text arg becomes the parameter's type
		internal static object Invoke(GameObject g, string method, object arg)
		{
			// Unity's SendMessage calls every component that has the method; this stops at the
			// first match and returns that call's result.
			foreach (var c in g.comps.ToArray())
			{
				var m = Engine.Method(c.GetType(), method);
				if (m != null) return Engine.Run(c, m, arg);
			}
			Debug.LogError(g.name + " has no method " + method);
			return null;
		}

		public static void Slide(string path, float value)
		{
			var g = Find(path);
			var s = g != null ? g.GetComponent<Slider>() : null;
			if (s == null) { Debug.LogError("Slide: no slider " + path); return; }
			try { s.value = value; }
			catch (Exception e) { Debug.LogError(e); }
		}

		public static void Pause(bool paused)
		{
			asleep = paused;
			foreach (var b in Engine.behaviours.ToArray())
				if (!b.dead && b.awoken && b.go.activeInHierarchy) Engine.Message(b, "OnApplicationPause", paused);
		}

		// the active objects as an indented tree: components ("(off)" when disabled), texts, sprites, button states
		public static string Look(string path = null)
		{
			var sb = new StringBuilder();
			if (path == null) foreach (var g in Engine.roots.ToArray()) { if (g.activeSelf) Tree(g, 0, sb); }
			else
			{
				var g = Find(path);
				if (g != null) Tree(g, 0, sb);
			}
			return sb.ToString();
		}

		static void Tree(GameObject g, int depth, StringBuilder sb)
		{
			sb.Append(' ', depth * 2).Append(g.name);
			if (!g.activeSelf) sb.Append(" (inactive)");
			var info = new StringBuilder();
			var names = new List<string>();
			foreach (var c in g.comps)
			{
				if (c is Transform) continue;
				bool off = c is Behaviour && !((Behaviour)c).enabled || c is Collider && !((Collider)c).enabled || c is Renderer && !((Renderer)c).enabled;
				names.Add(c.GetType().Name + (off ? "(off)" : ""));
				if (c is Text) info.Append(" text=\"").Append(Esc(((Text)c).text)).Append('"');
				if (c is TextMesh) info.Append(" text=\"").Append(Esc(((TextMesh)c).text)).Append('"');
				if (c is SpriteRenderer && ((SpriteRenderer)c).sprite != null) info.Append(" sprite=").Append(((SpriteRenderer)c).sprite.name);
				if (c is Image && ((Image)c).sprite != null) info.Append(" sprite=").Append(((Image)c).sprite.name);
				if (c is Button) info.Append(((Button)c).interactable ? " [button]" : " [button: not interactable]");
			}
			if (names.Count > 0) sb.Append(" : ").Append(string.Join(" ", names));
			sb.Append(info).Append('\n');
			foreach (var k in g.transform.kids.ToArray())
				if (k.gameObject.activeSelf) Tree(k.gameObject, depth + 1, sb);
		}

		static string Esc(string s) { return (s ?? "").Replace("\n", "\\n"); }
	}
}

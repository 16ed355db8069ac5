// Stand-in for Unity's Resources: prefabs from Assets/Resources/PATH.txt layouts, art and sound from files or blank (engine not available here)
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void Clear() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			var file = Path.Combine(Path.Combine(Host.AssetsRoot, "Resources"), path);
			bool layout = File.Exists(file + ".txt") && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type));
			var key = (layout ? "layout" : type.FullName) + ":" + path;
			Object o;
			if (!cache.TryGetValue(key, out o) || !o)
				cache[key] = o = layout ? Engine.Template(file + ".txt") : Asset(path, file, type);
			var g = o as GameObject;
			return g != null && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : o;
		}

		// a real png/jpg where there is one, else a blank texture or sprite, or a silent clip, named after the path
		static Object Asset(string path, string file, Type type)
		{
			string name = Path.GetFileName(path), image = null, sound = null;
			foreach (var ext in new[] { ".png", ".jpg" }) if (File.Exists(file + ext)) image = file + ext;
			foreach (var ext in new[] { ".wav", ".mp3", ".ogg" }) if (File.Exists(file + ext)) sound = file + ext;
			if (type == typeof(AudioClip) || (type == typeof(Object) && sound != null && image == null))
				return AudioClip.Create(name, 44100, 1, 44100, false);
			if (type != typeof(Sprite) && !type.IsAssignableFrom(typeof(Texture2D))) return null;
			var tex = new Texture2D(16, 16);
			if (image != null) tex.LoadImage(File.ReadAllBytes(image));
			tex.name = name;
			if (type != typeof(Sprite)) return tex;
			var s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}

		// every asset in the folder PATH, or the asset PATH itself
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var dir = Path.Combine(Path.Combine(Host.AssetsRoot, "Resources"), path);
			var list = new List<T>();
			if (Directory.Exists(dir))
			{
				var names = new SortedSet<string>();
				foreach (var f in Directory.GetFiles(dir)) if (!f.EndsWith(".meta")) names.Add(Path.GetFileNameWithoutExtension(f));
				foreach (var n in names) list.Add(Load<T>(path + "/" + n));
			}
			else list.Add(Load<T>(path));
			list.RemoveAll(x => x == null);
			return list.ToArray();
		}

		// forgets what was loaded; objects still referenced stay usable
		public static void UnloadUnusedAssets()
		{
			cache.Clear();
			Engine.Unload();
		}
	}
}

// Stand-in for Unity's PlayerPrefs and SystemInfo: kept in files under persistentDataPath (engine not available here)
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		// Host.Start calls this after changing the data folder
		internal static void Reload() { prefs = null; }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), value = Uri.UnescapeDataString(p[2]);
						prefs[key] = p[0] == "i" ? (object)int.Parse(value) : value;
					}
				return prefs;
			}
		}

		static void Set(string key, object value)
		{
			Prefs[key] = value;
			var lines = new List<string>();
			foreach (var kv in prefs)
				lines.Add((kv.Value is int ? "i" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value.ToString()));
			// Every set rewrites the whole file here, whereas Unity keeps changes in memory until
			// PlayerPrefs.Save or the application quits.
			File.WriteAllLines(FilePath, lines);
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteAll() { Prefs.Clear(); File.Delete(FilePath); }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Unity reads this identifier from the device. Here it is a random GUID that is written
		/// once to device_id.txt and read back on each call.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Kept("device_id.txt", "N"); } }
		public static string operatingSystem { get { return "Android OS (stand-in on " + Environment.OSVersion + ")"; } }

		// an id made once and kept in a file in persistentDataPath
		internal static string Kept(string file, string format)
		{
			string path = Path.Combine(Application.persistentDataPath, file);
			if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString(format));
			return File.ReadAllText(path).Trim();
		}
	}
}

// The start: plays Unity's and the phone's part (loads the Start scene, runs frames, passes the touches
// and OS events read from standard input). No game logic here.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		// Defaults when an option is absent: no server rewrite, data folder "data" and Japanese.
		string server = null, data = "data", language = "Japanese";
		// Options come in pairs, and a trailing option without a value is ignored.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			switch (args[i]) {
			case "--server": server = args[i + 1].TrimEnd('/'); break;
			case "--data": data = args[i + 1]; break;
			case "--language": language = args[i + 1]; break;
			default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		if (server != null) {
			// VelriNex.Server のアドレスをこのマシンのサーバーへ向ける
			foreach (FieldInfo f in typeof(VelriNex.Server).GetFields(BindingFlags.Public | BindingFlags.Static)) {
				if (f.FieldType == typeof(string)) {
					f.SetValue(null, ((string)f.GetValue(null)).Replace("http://game-server.example", server));
				}
			}
		}
		Host.Start(FindAssets(), Path.GetFullPath(data));
		// Enum.Parse throws for a name that is not a SystemLanguage member, which ends the program
		// here.
		Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), language);
		Host.LoadScene("Start");

		string line;
		while ((line = Console.ReadLine()) != null) {
			// The line is split into at most four words, so the last keeps its inner spaces, e.g.
			// a send parameter.
			string[] w = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			try {
				if (!Run(w)) break;
			} catch (Exception e) {
				Console.WriteLine("error: " + e.Message);
			}
		}
		return 0;
	}

	static bool Run(string[] w)
	{
		switch (w[0]) {
		case "tap": Host.Tap(Find(w[1])); break;
		case "hold": Host.Hold(Find(w[1]), Num(w[2])); break;
		case "send":
			object r = Host.Send(w[1], w[2], w.Length > 3 ? w[3] : null);
			if (r != null) Console.WriteLine(r);
			Host.Run(0.5f, true);
			break;
		case "slide": Host.Slide(w[1], Num(w[2])); Host.Run(0.5f, true); break;
		case "wait": Host.Run(Num(w[1]), true); break;
		case "pause": Host.Pause(true); break;
		case "resume": Host.Pause(false); Host.Run(0.5f, true); break;
		case "look": Console.Write(Host.Look(w.Length > 1 ? w[1] : null)); break;
		// Ends the loop just as the end of input does; Main then returns 0.
		case "quit": return false;
		default: Console.WriteLine("unknown command: " + w[0]); break;
		}
		return true;
	}

	static GameObject Find(string path)
	{
		GameObject obj = Host.Find(path);
		if (obj == null) throw new Exception("not found: " + path);
		return obj;
	}

	static float Num(string s)
	{
		// Invariant culture makes "1.5" parse the same way under any locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// Assets/ を実行ファイルから上へ探す
	static string FindAssets()
	{
		// Walks from the executable's folder up to the root looking for an Assets folder that
		// holds Scenes, and otherwise falls back to Assets under the current directory.
		for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent) {
			string p = Path.Combine(dir.FullName, "Assets");
			if (Directory.Exists(Path.Combine(p, "Scenes"))) return p;
		}
		return Path.GetFullPath("Assets");
	}
}

// Stand-in for Unity's Application: data paths, language, platform, reachability, LoadLevel, OpenURL, Quit (engine not available here)
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath { get; internal set; }
		public static string streamingAssetsPath { get { return Path.Combine(Host.AssetsRoot, "StreamingAssets"); } }
		public static int targetFrameRate { get; set; }
		// the Player sets it from --language
		public static SystemLanguage systemLanguage { get; set; }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string loadedLevelName { get; internal set; }
		// the phone is Android; a test may set another platform
		public static RuntimePlatform platform { get; set; }

		static Application()
		{
			persistentDataPath = Path.GetFullPath("data");
			systemLanguage = SystemLanguage.English;
			loadedLevelName = "";
		}

		// at the end of the frame
		public static void LoadLevel(string name) { Engine.nextLevel = name; }

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
			lock (Host.Opened) Host.Opened.Add(url);
		}

		public static void Quit() { Console.WriteLine("Application.Quit"); }
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum RuntimePlatform { Android, IPhonePlayer }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
}

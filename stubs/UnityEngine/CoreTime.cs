// Stand-in for Unity's Time and Screen: 1/30 s a frame times timeScale, a 640x1136 portrait screen (engine not available here)
namespace UnityEngine
{
	public static class Time
	{
		internal static double clock, real;
		public static float timeScale { get; set; }
		public static float deltaTime { get; private set; }
		public static float time { get { return (float)clock; } }
		public static float realtimeSinceStartup { get { return (float)real; } }

		static Time() { timeScale = 1f; }

		internal static void Reset() { clock = real = 0; timeScale = 1f; deltaTime = 0; }

		internal static void Advance()
		{
			deltaTime = timeScale / 30f;
			clock += deltaTime;
			real += 1 / 30.0;
		}
	}

	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static bool fullScreen { get; set; }
	}
}

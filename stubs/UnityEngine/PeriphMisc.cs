// Stand-in for Unity's Debug, attributes, small enums and settings, and namespaces only named in `using` (engine not available here)
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// the phone runs a release build
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Write(message); }
		/// <summary>
		/// LogError writes the same plain line as Log here, with none of the error level or stack
		/// trace that Unity attaches.
		/// </summary>
		public static void LogError(object message) { Write(message); }
		static void Write(object message)
		{
			string line = message == null ? "Null" : message.ToString();
			Console.WriteLine(line);
			lock (Host.Log) Host.Log.Add(line);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public static class QualitySettings
	{
		public static int vSyncCount;
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
}

namespace UnityEngine.SocialPlatforms
{
	internal class Unused { }
}

namespace UnityEngine.Advertisements
{
	internal class Unused { }
}

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}

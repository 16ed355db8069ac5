// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass: answers the Java classes and methods the game calls (phone not available here)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string cls;
		string text, action, type, package;
		readonly List<string> extras = new List<string>();

		public AndroidJavaObject(string className, params object[] args)
		{
			// off Android there is no Java side
			if (Application.platform != RuntimePlatform.Android) throw new NotSupportedException("AndroidJavaObject: not on Android");
			cls = className;
			if (className == "java.io.File") text = (string)args[0];
		}

		public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }

		public T Call<T>(string methodName, params object[] args)
		{
			switch (cls + "." + methodName)
			{
				case "android.content.Intent.setAction": action = (string)args[0]; return (T)(object)this;
				case "android.content.Intent.setType": type = (string)args[0]; return (T)(object)this;
				case "android.content.Intent.setPackage": package = (string)args[0]; return (T)(object)this;
				case "android.content.Intent.putExtra": extras.Add(args[0] + "=" + args[1]); return (T)(object)this;
				case "android.app.Activity.startActivity":
					string line = "startActivity: " + args[0];
					Console.WriteLine(line);
					lock (Host.Opened) Host.Opened.Add(line);
					return default(T);
				case "com.google.android.gms.ads.identifier.AdvertisingIdClient$Info.getId": return (T)(object)SystemInfo.Kept("advertising_id.txt", "D");
				case "com.google.android.gms.ads.identifier.AdvertisingIdClient$Info.isLimitAdTrackingEnabled": return (T)(object)false;
			}
			// Only the listed class-and-method pairs are answered here, and any other throws
			// MissingMethodException, whereas Unity forwards every call to the Java object through
			// JNI.
			throw new MissingMethodException(cls, methodName);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			switch (cls + "." + methodName)
			{
				case "android.content.Intent.createChooser": return (T)args[0];
				case "android.net.Uri.fromFile": return (T)(object)new AndroidJavaObject("android.net.Uri") { text = "file://" + ((AndroidJavaObject)args[0]).text };
				case "com.google.android.gms.ads.identifier.AdvertisingIdClient.getAdvertisingIdInfo": return (T)(object)new AndroidJavaObject(cls + "$Info");
			}
			throw new MissingMethodException(cls, methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (cls + "." + fieldName == "com.unity3d.player.UnityPlayer.currentActivity") return (T)(object)new AndroidJavaObject("android.app.Activity");
			throw new MissingFieldException(cls, fieldName);
		}

		public override string ToString()
		{
			if (cls != "android.content.Intent") return text ?? cls;
			return "Intent { act=" + action + " typ=" + type + (package != null ? " pkg=" + package : "") + " extras={" + string.Join(", ", extras) + "} }";
		}

		/// <summary>
		/// Dispose does nothing in this stub, while Unity's releases its reference to the Java
		/// object.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameServerStandIn;
using UnityEngine;
using VelriNex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The program as the Player joins it: the server stand-in in-process on a free port, a new data folder, the Start scene.
static class TestGame
{
	static GameServer server;
	public static string ChipFile;

	static void StartServer()
	{
		if (server != null) return;
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		ChipFile = Path.Combine(NewFolder(), "chips.txt");
		server = new GameServer(GameServer.FindDataDir(), ChipFile, port);
		server.Start();
		foreach (FieldInfo f in typeof(Server).GetFields(BindingFlags.Public | BindingFlags.Static))
			if (f.FieldType == typeof(string))
				f.SetValue(null, ((string)f.GetValue(null)).Replace("http://game-server.example", server.Root));
	}

	public static string NewFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "velrinex-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// the repository's Assets/, beside this file's folder
	static string Assets([CallerFilePath] string self = "")
	{
		return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(self)), "Assets");
	}

	// A phone: boots from the Start scene until the Title scene is up and the server data is in.
	// bound: changes the settings as soon as they are bound, before the managers read them
	public static void Boot(string dataPath = null, Action bound = null)
	{
		StartServer();
		Host.Start(Assets(), dataPath ?? NewFolder());
		App.isInit = false;
		Server.bind = null;
		Host.LoadScene("Start");
		if (bound != null)
		{
			Assert.True(Host.RunUntil(() => Server.bind != null, 30));
			bound();
		}
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Title" && App.isInit, 60), "boot " + Application.loadedLevelName + App.isInit + string.Join("\n", Host.Log));
	}

	// Boot, then the title tap into the Main scene, until the save is loaded and the first floor is up.
	public static void ToMain(string dataPath = null)
	{
		Boot(dataPath);
		Host.Run(1);
		Tap("Bt_Bg");
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Main" && UserDataManager.instance != null && !App.isStageStartAnim, 30), "main " + Application.loadedLevelName + App.isStageStartAnim + string.Join("\n", Host.Log));
	}

	// App's state as a newly started app has it (tests share one process)
	public static void Fresh()
	{
		foreach (FieldInfo f in typeof(App).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
			if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		typeof(App).TypeInitializer.Invoke(null, null);
	}

	public static GameObject Find(string path)
	{
		GameObject g = Host.Find(path);
		Assert.True(g != null, "no object " + path);
		return g;
	}

	public static void Tap(string path) { Host.Tap(Find(path)); }

	public static bool Logged(string text) { return Host.Log.Exists(l => l.Contains(text)); }
}

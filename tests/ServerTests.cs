/*
 * Tests chip API traffic through ServerManager: gained chips shown in dialogs, replies handled one
 * call at a time, repeated errors leading to a quit question, and save and restore across a
 * restart. Recorder is a small HTTP server on a free loopback port. It records each posted form,
 * answers with Reply, and points Server.AMS_CHIP_API at itself until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using VelriNex;
using Xunit;

public class ServerTests
{
	// 届いたフォームを Forms に残し Reply を返すチップサーバー(使う間 AMS_CHIP_API をここへ向ける)
	internal class Recorder : IDisposable
	{
		readonly HttpListener h = new HttpListener();
		/// <summary>
		/// Keeps the URL in use when the Recorder is created so Dispose can restore it.
		/// </summary>
		readonly string api = Server.AMS_CHIP_API;
		public readonly List<string> Forms = new List<string>();
		public string Reply;

		public Recorder(string reply)
		{
			Reply = reply;
			// Port 0 lets the system pick a free port; the TcpListener is stopped once the port is
			// read, so HttpListener can take it.
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			string root = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
			l.Stop();
			h.Prefixes.Add(root);
			h.Start();
			// Closing h in Dispose makes GetContext throw, which the empty catch turns into the
			// end of the loop; IsBackground keeps the thread from holding the process open.
			new Thread(() => {
				try {
					while (true) {
						HttpListenerContext c = h.GetContext();
						// Tests add callback results to Forms under the same lock, so forms and
						// results appear in one list in the order they happened.
						lock (Forms) Forms.Add(new StreamReader(c.Request.InputStream).ReadToEnd());
						byte[] b = Encoding.UTF8.GetBytes(Reply);
						c.Response.OutputStream.Write(b, 0, b.Length);
						c.Response.Close();
					}
				} catch (Exception) { }
			}) { IsBackground = true }.Start();
			// Set last, so the URL changes only once the listener is running.
			Server.AMS_CHIP_API = root + "chip";
		}

		public void Dispose()
		{
			Server.AMS_CHIP_API = api;
			h.Close();
		}
	}

	const string D = "ManagerManager/DialogManager/Dialog";

	static string Text(string name) { return TestGame.Find(D + "/" + name).GetComponent<TextMesh>().text; }

	// チップ API を一回呼び、コールバックを待つ
	static bool Call()
	{
		bool? res = null;
		ServerManager.instance.ChipAPI("x", 0, r => res = r);
		// Waits up to five seconds for the callback and returns the value it passed.
		Assert.True(Host.RunUntil(() => res != null, 5));
		return res.Value;
	}

	[Fact]
	public void J03_ChipGainShowsDialogAndResumeCallsTheServer()
	{
		TestGame.Boot();
		bool? res = null;
		ServerManager.instance.ChipAPI("share", 5, r => res = r);
		Host.Run(0.5f);
		// 30 starting chips plus 5 from share gives 35; the callback runs only once the dialog is
		// closed.
		Assert.Equal(35, User.chip);
		Assert.Equal("チップを5枚獲得しました！", Text("Message"));
		Assert.Null(res);
		TestGame.Tap(D + "/bt_close");
		Assert.True(res);
		// A pause and resume leads, within two seconds, to a resume call that reports the 35
		// chips.
		Host.Pause(true);
		Host.Pause(false);
		Host.Run(2);
		Assert.True(TestGame.Logged("resume|35|0|"));
	}

	[Fact]
	public void ChipRepliesAreParsedOneCallAtATime()
	{
		TestGame.Boot();
		using (var rec = new Recorder("x|77|0|12345")) {
			foreach (string ac in new[] { "a", "b" })
				ServerManager.instance.ChipAPI(ac, 0, r => { lock (rec.Forms) rec.Forms.Add("done " + r); });
			Host.Run(1);
			// Four entries in order, form a, its result, form b, its result, show that b is sent
			// only after a's callback; b's form carries time=12345 from a's reply.
			Assert.Equal(4, rec.Forms.Count);
			Assert.Contains("ac=a&dc=0", rec.Forms[0]);
			Assert.Equal("done True", rec.Forms[1]);
			Assert.Contains("time=12345&", rec.Forms[2]);
			Assert.Equal("done True", rec.Forms[3]);
			Assert.Equal(77, User.chip);
			Assert.Equal("12345", ServerManager.instance.time);
			// 上乗せ(add_chip)は頼んだ分に足して見せる、ダイアログは順に出る
			rec.Reply = "x|80|3|12346";
			ServerManager.instance.ChipAPI("c", 2, null);
			ServerManager.instance.ChipAPI("d", 0, null);
			Host.Run(1);
			Assert.Equal("チップを5枚獲得しました！", Text("Message"));
			TestGame.Tap(D + "/bt_close");
			Assert.Equal("チップを3枚獲得しました！", Text("Message"));
			TestGame.Tap(D + "/bt_close");
			Assert.Equal(80, User.chip);
		}
	}

	[Fact]
	public void ChipErrorsShowTheConnectionDialogThenTheQuitQuestion()
	{
		TestGame.Boot();
		int chip = User.chip;
		string api = Server.AMS_CHIP_API;
		var shown = new List<string>();
		var console = new StringWriter();
		TextWriter stdout = Console.Out;
		try {
			// 項目数の違う返事、次に通信の失敗
			Server.AMS_CHIP_API = Server.APP_ROOT + "/in_game_const.txt";
			// Up to 200 failing calls are made until the quit question shows; the first reply has
			// the wrong number of fields, every later call hits a missing page.
			for (int i = 0; i < 200 && !shown.Contains("quit"); i++) {
				Assert.False(Call());
				Server.AMS_CHIP_API = Server.APP_ROOT + "/none.php";
				// The dialog must be up after the first failure; on later calls it may or may not
				// show, and the expected order is three error dialogs, then the quit question.
				Assert.True(i > 0 || TestGame.Find(D).activeSelf);
				if (TestGame.Find(D).activeSelf) {
					Assert.Equal(0f, Time.timeScale);
					Assert.Equal("Interrupte connection.", Text("Headline"));
					shown.Add(TestGame.Find(D + "/bt_yes").activeSelf ? "quit" : "error");
					if (!shown.Contains("quit")) TestGame.Tap(D + "/bt_close");
				}
			}
			Console.SetOut(console);
			// The console is captured only for this tap, where "Application.Quit" is expected to
			// be written.
			TestGame.Tap(D + "/bt_yes");
		} finally {
			Console.SetOut(stdout);
			Server.AMS_CHIP_API = api;
		}
		Assert.Equal(new[] { "error", "error", "error", "quit" }, shown);
		Assert.Contains("Application.Quit", console.ToString());
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(chip, User.chip);
	}

	[Fact]
	public void J06_SaveAndRestartBringTheGameBack()
	{
		string dir = TestGame.NewFolder();
		App.loseCnt = 0;
		TestGame.ToMain(dir);
		// A new game starts each character count at the table's START_NUM column.
		Assert.Equal(App.chara[1][UserDataManager.START_NUM], "" + App.charaNum[1]);
		App.charaNum[1] = 4;
		App.loseCnt = 6;
		App.firstTimePlay = "2020/01/02 03:04";
		// Pausing writes savedata.txt, read here through Base64.ReadAllText; the second ToMain on
		// the same folder restores the values changed before the pause.
		Host.Pause(true);
		Assert.Contains("loseCnt,6", Base64.ReadAllText(dir + "/savedata.txt"));
		App.loseCnt = 0;
		TestGame.ToMain(dir);
		Assert.Equal(4, App.charaNum[1]);
		Assert.Equal(6, App.loseCnt);
		Assert.Equal("2020/01/02 03:04", App.firstTimePlay);
	}
}

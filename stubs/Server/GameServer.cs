// Stand-in for the game server: serves data/ under /spapp/bakumatsushoot/ and answers download.php, time.php, time_format.php and chip_api_v3.php.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
	public class GameServer : IDisposable
	{
		const string AppRoot = "/spapp/bakumatsushoot/";
		readonly string dataDir;
		readonly string chipFile;
		readonly HttpListener listener = new HttpListener();

		public string Root { get; }

		public GameServer(string dataDir, string chipFile, int port)
		{
			this.dataDir = Path.GetFullPath(dataDir);
			this.chipFile = chipFile;
			Root = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(Root + "/");
		}

		public void Start()
		{
			listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			listener.Close();
		}

		// 実行ファイルの横の data/ (csproj がコピーする)
		public static string FindDataDir()
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		}

		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			string data = FindDataDir();
			using (var server = new GameServer(data, Path.Combine(Path.GetDirectoryName(data), "chips.txt"), port)) {
				server.Start();
				Console.WriteLine("game server stand-in on " + server.Root + "/spapp/ serving " + data);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}

		void Loop()
		{
			while (true) {
				HttpListenerContext c;
				try {
					c = listener.GetContext();
				} catch (Exception) {
					return;
				}
				try {
					Answer(c);
				} catch (Exception e) {
					Console.Error.WriteLine(e);
					c.Response.StatusCode = 500;
				}
				c.Response.Close();
			}
		}

		void Answer(HttpListenerContext c)
		{
			string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath);
			Dictionary<string, string> form = ReadForm(c.Request);
			byte[] body = null;
			switch (path) {
			case "/spapp/download.php":
				body = ReadData(Field(form, "filename"));
				break;
			case "/spapp/time.php":
				body = Encoding.UTF8.GetBytes(Now().ToString());
				break;
			case "/spapp/time_format.php":
				body = Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
				break;
			case AppRoot + "chip_api_v3.php":
				body = Encoding.UTF8.GetBytes(Chip(form));
				break;
			default:
				if (path.StartsWith(AppRoot)) {
					body = ReadData(path.Substring(AppRoot.Length));
				}
				break;
			}
			if (body == null) {
				c.Response.StatusCode = 404;
				return;
			}
			c.Response.OutputStream.Write(body, 0, body.Length);
		}

		byte[] ReadData(string name)
		{
			string file = Path.Combine(dataDir, name);
			return name != "" && File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		static string Field(Dictionary<string, string> form, string key)
		{
			string v;
			return form.TryGetValue(key, out v) ? v : "";
		}

		// クエリと application/x-www-form-urlencoded の本文
		static Dictionary<string, string> ReadForm(HttpListenerRequest req)
		{
			string s = req.Url.Query.TrimStart('?');
			if (req.HasEntityBody) {
				using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) {
					s += "&" + r.ReadToEnd();
				}
			}
			var form = new Dictionary<string, string>();
			foreach (string pair in s.Split('&')) {
				string[] kv = pair.Split(new[] { '=' }, 2);
				if (kv.Length == 2) {
					form[Unescape(kv[0])] = Unescape(kv[1]);
				}
			}
			return form;
		}

		static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		// uid ごとの残高に dc を足し、ac|chip|0|time を返す
		string Chip(Dictionary<string, string> form)
		{
			var chips = new Dictionary<string, long>();
			if (File.Exists(chipFile)) {
				foreach (string line in File.ReadAllLines(chipFile)) {
					string[] kv = line.Split(',');
					if (kv.Length == 2) {
						chips[kv[0]] = long.Parse(kv[1]);
					}
				}
			}
			string uid = Field(form, "uid");
			long chip, dc;
			if (!chips.TryGetValue(uid, out chip)) {
				chip = StartChip();
			}
			long.TryParse(Field(form, "dc"), out dc);
			chips[uid] = chip + dc;
			File.WriteAllLines(chipFile, chips.Select(p => p.Key + "," + p.Value));
			return Field(form, "ac") + "|" + chips[uid] + "|0|" + Now();
		}

		// 新しい uid の残高は設定ファイルの start_chip
		long StartChip()
		{
			foreach (string line in File.ReadAllLines(Path.Combine(dataDir, "bakumatsushoot.txt"))) {
				if (line.StartsWith("start_chip,")) {
					return long.Parse(line.Substring(11));
				}
			}
			return 0;
		}
	}
}

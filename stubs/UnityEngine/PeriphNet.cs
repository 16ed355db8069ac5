// Stand-in for Unity's WWW and WWWForm: real HTTP on a background thread, file:// and plain paths from disk (engine not available here)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly List<WWW> pending = new List<WWW>();
		public readonly string url;
		byte[] data;
		string err;
		volatile bool done;

		public WWW(string url) : this(url, (byte[])null) { }
		public WWW(string url, WWWForm form) : this(url, form.data) { }

		WWW(string url, byte[] postData)
		{
			this.url = url;
			lock (pending) pending.Add(this);
			new Thread(() => Fetch(postData)) { IsBackground = true }.Start();
		}

		void Fetch(byte[] postData)
		{
			try
			{
				if (url.StartsWith("file://")) data = File.ReadAllBytes(url.Substring(7));
				else if (!url.Contains("://")) data = File.ReadAllBytes(url);
				else
				{
					var req = (HttpWebRequest)WebRequest.Create(url);
					if (postData != null)
					{
						req.Method = "POST";
						req.ContentType = "application/x-www-form-urlencoded";
						using (var s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
					}
					try
					{
						using (var resp = req.GetResponse()) data = ReadAll(resp);
					}
					catch (WebException e) when (e.Response is HttpWebResponse)
					{
						var resp = (HttpWebResponse)e.Response;
						err = (int)resp.StatusCode + " " + resp.StatusDescription;
						data = ReadAll(resp);
					}
				}
			}
			catch (Exception e) { err = e.Message; }
			lock (pending)
			{
				done = true;
				pending.Remove(this);
				Monitor.PulseAll(pending);
			}
		}

		static byte[] ReadAll(WebResponse resp)
		{
			using (resp)
			using (var s = resp.GetResponseStream())
			using (var ms = new MemoryStream())
			{
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}

		// Host.Frame: wait until every in-flight WWW is done (or the timeout)
		internal static void FinishPending(int timeoutMs)
		{
			DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			lock (pending)
				while (pending.Count > 0)
				{
					TimeSpan left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero) return;
					Monitor.Wait(pending, left);
				}
		}

		public bool isDone { get { return done; } }
		/// <summary>
		/// In this stub progress goes straight from 0 to 1 when the fetch ends, while Unity reports
		/// the fraction downloaded so far.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		public AudioClip GetAudioClip(bool threeD, bool stream) { return AudioClip.FromBytes("", bytes); }

		/// <summary>
		/// Dispose does nothing here, whereas Unity's aborts a download still in progress.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s, Encoding e)
		{
			var sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if (b < 128 && (char.IsLetterOrDigit(c) || "-_.".IndexOf(c) >= 0)) sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public class WWWForm
	{
		readonly StringBuilder sb = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (sb.Length > 0) sb.Append('&');
			sb.Append(WWW.EscapeURL(fieldName, Encoding.UTF8)).Append('=').Append(WWW.EscapeURL(value, Encoding.UTF8));
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data { get { return Encoding.UTF8.GetBytes(sb.ToString()); } }
	}
}

/*
 * Holds the game server endpoints and a static key-value configuration parsed from server text.
 * SetBind replaces the whole table, then picks the language file and directory for the current
 * user language. GetBind reads single values for the rest of the game.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelriNex {
	public static class Server {
		public static Dictionary <string, string>  bind;

		public static string SERVER_ROOT = "http://game-server.example/spapp";
		public static string AMS_UPLOAD = "http://game-server.example/spapp/upload.php";
		public static string AMS_DOWNLOAD = "http://game-server.example/spapp/download.php";
		public static string AMS_TIME = "http://game-server.example/spapp/time.php";
		public static string AMS_TIMEFORMAT = "http://game-server.example/spapp/time_format.php";
		public static string APP_ROOT_DIRECTORY = "bakumatsushoot";
		public static string APP_ROOT = "http://game-server.example/spapp/"+APP_ROOT_DIRECTORY;
		public static string AMS_CHIP_API = "http://game-server.example/spapp/"+APP_ROOT_DIRECTORY+"/chip_api_v3.php";




		/// <summary>
		/// SetBind
		/// </summary>
		public static void SetBind (string conf){
			
			Server.bind = new Dictionary<string, string>();
			// Each line is key,value. Only the text between the first and second comma is kept,
			// and each backslash becomes a newline. Empty keys are ignored, keys without a value
			// are logged and skipped, and for a duplicate key the first value wins.
			string[] lines = conf.Replace("\r",string.Empty).Split("\n"[0]);
			foreach(string line in lines){
				string[] parsedLine = line.Split(","[0]);
				string key = parsedLine [0];
				if (key == string.Empty){
					continue;
				} else if (parsedLine.Length < 2){
					Debug.Log("Failed SetBind length:"+key);
					continue;
				} else if (bind.ContainsKey(key)){
					Debug.Log("Failed SetBind duplicate:"+key);
					continue;
				}
				Server.bind.Add (key, parsedLine [1].Replace ("\\", System.Environment.NewLine));
			}
			
			//言語の設定
			string langConf = bind["use_language"];
			// use_language, language_file and language_dir must all exist, because the indexer
			// throws otherwise. Their '|' lists line up by position: with use_language
			// Japanese|English and User.language English, the index is 1. An unlisted language
			// falls back to index 0.
			string fileConf = bind["language_file"];
			string dirConf  = bind["language_dir"];
			string[] split  = langConf.Split("|"[0]);
			int langIndex = 0;
			for (langIndex=0; langIndex < split.Length; langIndex++){
				if (User.language == split[langIndex]){
					break;
				}
			}
			if (langIndex == split.Length){
				langIndex = 0;
			}
			User.languageFile = fileConf.Split("|"[0])[langIndex];
			User.languageDir  = dirConf.Split( "|"[0])[langIndex];
		}
		


		/// <summary>
		/// GetBind
		/// </summary>
		public static string GetBind(string key){
			// Called before SetBind, it returns an empty string and installs an empty table, so
			// only the first early call logs.
			if (bind == null){
				bind = new Dictionary<string, string>();
				Debug.Log("初期化される前に GetBindが呼び出されました");
				return "";
			}
			if (bind.ContainsKey(key)){
				return bind[key];
			} else {
				return "";
			}
		}
	}
}

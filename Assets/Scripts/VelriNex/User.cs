/*
 * Holds the save data as an in-memory string dictionary and stores it as "key,value" lines in
 * persistentDataPath/savedata.txt through Base64.ReadAllText and Base64.WriteAllText. Init sets
 * the frame rate, path, device id and language, and must run before Load, Save or Clear, which use
 * confPath. SetData stores values as ToString() text, and the typed GetData overloads parse them
 * back, giving default values for missing or unparsable entries. Save writes only when a
 * check_data key is present, unless it is called with fromSaveDataCheck.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace VelriNex
{
    public static class User
    {
		public static Dictionary<string , string> savedata = new Dictionary<string , string>();
        public static int chip = 0;
        //setbind
        public static string confPath = string.Empty;
        public static string uid = string.Empty;
        public static string language = string.Empty;
        public static string languageFile = string.Empty;
        public static string languageDir = string.Empty;
		public static void Init()
		{
            //FPS
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;
			confPath	 = Application.persistentDataPath + "/savedata.txt";
            chip = 0;
			uid = SystemInfo.deviceUniqueIdentifier;
			language = Application.systemLanguage.ToString();
        }
		public static void Load()
		{
			// Base64デコードした所から始める
			string text = Base64.ReadAllText(confPath);
			savedata = new Dictionary<string, string>();
            // Removing \r lets files with CRLF line endings split the same way as LF files.
            string[] rows = text.Replace("\r", string.Empty).Split("\n"[0]);
            foreach (string row in rows)
            {
                // A limit of 2 means only the first comma splits, so values may contain commas:
                // "name,a,b" gives key "name" and value "a,b".
                string[] cells = row.Split(new string[] { "," }, 2, System.StringSplitOptions.None);
                string key = cells[0];
                // Blank lines, including the one after Save's final AppendLine, give an empty key
                // and are skipped.
                if (key == string.Empty)
                {
                    continue;
                }
                if (cells.Length < 2)
                {
                    Debug.Log("Failed SetBind length:" + key);
                    continue;
                }
                // The first occurrence of a key wins; later duplicates are logged and dropped.
                if (savedata.ContainsKey(key))
                {
                    Debug.Log("Failed SetBind duplicate:" + key);
                    continue;
                }
				savedata.Add(key, cells[1]);
			}
        }
        /// <summary>
        /// Each entry is written as one "key,value" line, the format Load reads back. Without
        /// fromSaveDataCheck and without a check_data key, nothing is written.
        /// </summary>
        public static void Save(bool fromSaveDataCheck = false)
        {
			bool is_save_data_check = false;
			var data = new StringBuilder();
            if (fromSaveDataCheck)
            {
                foreach (var item in savedata)
                {
                    data.AppendLine(item.Key + "," + item.Value);
                }
                // savedataに中身があった場合にSaveするから , ここではcheck_dataチェックを行わない
                is_save_data_check = true;
            }
            else
            {
                // 通常はcheck_dataが含まれていないと保存しない
                foreach (var item in savedata)
                {
                    if (item.Key == "check_data")
                    {
                        is_save_data_check = true;
                    }
                    data.AppendLine(item.Key + "," + item.Value);
                }
            }
			if (is_save_data_check) {
				Base64.WriteAllText (confPath, data.ToString ());
			}
			// saveするのはこのタイミング一回にする
        }
        /// <summary>
        /// Empties the file but leaves savedata in memory unchanged, so a later Save can write
        /// everything back.
        /// </summary>
        public static void Clear()
        {
            Base64.WriteAllText(confPath , string.Empty);
		}

		/// <summary>
		/// null becomes ""; any other value uses ToString(). A bool becomes "True" or "False",
		/// which is what the bool GetData compares against.
		/// </summary>
		public static void SetData<T>(string key , T val)
        {
			if (val == null) {
				savedata [key] = string.Empty;
			} else {
				if(savedata.ContainsKey(key))
				{
					savedata [key] = val.ToString ();
				} else {
					savedata.Add (key, val.ToString ());
				}
			}
		}
		public static bool IsUserData(string key)
		{
			return savedata.ContainsKey(key);
        }
        /// <summary>
        /// TryParse of "" fails and sets dest to 0, so a missing key reads as 0. No culture is
        /// passed, so parsing follows the current culture.
        /// </summary>
        public static void GetData(string key, out double dest)
        {
			if(savedata.ContainsKey(key))
			{
				double.TryParse(savedata[key],out dest);
			} else {
				double.TryParse(string.Empty, out dest);
			}
        }
        public static void GetData(string key, out long dest)
        {
			if(savedata.ContainsKey(key))
			{
				long.TryParse(savedata[key],out dest);
			} else {
				long.TryParse(string.Empty, out dest);
			}
		}
		public static void GetData(string key, out int dest)
		{
			if(savedata.ContainsKey(key))
			{
				int.TryParse(savedata[key],out dest);
			} else {
				int.TryParse(string.Empty, out dest);
			}
		}
		public static void GetData(string key, out float dest)
		{
			if(savedata.ContainsKey(key))
			{
				float.TryParse(savedata[key],out dest);
			} else {
				float.TryParse(string.Empty, out dest);
			}
		}
		/// <summary>
		/// Only the exact text "True" reads as true; "true" or "1" read as false.
		/// </summary>
		public static void GetData(string key, out bool dest)
		{
			if(savedata.ContainsKey(key))
			{
				dest = savedata[key] == "True";
			} else {
				dest = false;
			}
		}
		public static void GetData(string key, out string dest)
		{
			if(savedata.ContainsKey(key))
			{
				dest = savedata [key];
			} else {
				dest = string.Empty;
			}
		}
		/// <summary>
		/// Returns the live dictionary itself, so changes made by the caller change savedata.
		/// </summary>
		public static Dictionary<string, string> CheckData()
		{
			return savedata;
		}
		/// <summary>
		/// Replaces the reference, so later SetData calls change the dictionary passed in here.
		/// </summary>
		public static void Set(Dictionary<string, string> dic)
		{
			savedata = dic;
		}

    }
}

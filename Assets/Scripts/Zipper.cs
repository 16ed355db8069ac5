/*
 * Extracts every entry under persistentDataPath at its path inside the archive, creating folders
 * and overwriting existing files. Entries with an empty name, which are folders, only create their
 * directory.
 */
using UnityEngine;
using System.IO;
using System.IO.Compression;

public static class Zipper {

	//zipをpersistentDataPathに展開する(呼び出し側はsplitに0を渡す)
	public static void UnZip(string path, int split){
		using (ZipArchive zip = ZipFile.OpenRead(path)){
			foreach (ZipArchiveEntry e in zip.Entries){
				string dst = Path.Combine(Application.persistentDataPath, e.FullName);
				Directory.CreateDirectory(Path.GetDirectoryName(dst));
				if (e.Name != string.Empty){
					e.ExtractToFile(dst, true);
				}
			}
		}
	}
}

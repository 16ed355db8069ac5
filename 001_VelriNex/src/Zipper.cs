using UnityEngine;
using System.IO;
using System.IO.Compression;

public static class Zipper {

	//zipをpersistentDataPathに展開する
	//split>0:分割ファイル(path_1.downloadfile～path_split.downloadfile)をpathにつなげてから展開
	public static void UnZip(string path, int split){
		if (split > 0){
			using (FileStream fs = File.Create(path)){
				for (int i = 1; i <= split; i++){
					byte[] b = File.ReadAllBytes(path + "_" + i + ".downloadfile");
					fs.Write(b, 0, b.Length);
				}
			}
		}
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

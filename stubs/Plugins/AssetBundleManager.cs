/*
 * Stand-in for the AssetBundleManager (AssetBundles namespace) that DownloadManager calls. A bundle
 * is a folder on the server and an asset its PNG there (URL/bundle/asset.png), fetched with WWW
 * and turned into a Texture2D or a Sprite. Downloads in progress sit in m_DownloadingWWWs; a load
 * operation is a coroutine that ends when its download is done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadAssetOperation : IEnumerator
	{
		string url;
		string assetName;
		WWW www;
		Texture2D texture;
		Sprite sprite;

		public AssetBundleLoadAssetOperation(string url, string assetName)
		{
			this.url = url;
			this.assetName = assetName;
			www = new WWW(url);
			AssetBundleManager.m_DownloadingWWWs[url] = www;
		}

		public object Current { get { return null; } }

		public void Reset() { }

		public bool MoveNext()
		{
			if (www == null) return false;
			if (!www.isDone) return true;
			AssetBundleManager.m_DownloadingWWWs.Remove(url);
			if (www.error != null)
			{
				Debug.LogError("AssetBundleManager: " + url + ": " + www.error);
			}
			else
			{
				texture = new Texture2D(2, 2);
				texture.LoadImage(www.bytes);
				texture.name = assetName;
				sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f, 1, SpriteMeshType.Tight);
				sprite.name = assetName;
			}
			www = null;
			return false;
		}

		public T GetAsset<T>() where T : Object
		{
			return (typeof(T) == typeof(Sprite) ? (Object)sprite : texture) as T;
		}

		public T[] GetAssetAll<T>() where T : Object
		{
			T asset = GetAsset<T>();
			return asset == null ? new T[0] : new T[] { asset };
		}
	}

	public static class AssetBundleManager
	{
		public static Dictionary<string, WWW> m_DownloadingWWWs = new Dictionary<string, WWW>();
		static string baseURL = string.Empty;

		public static void SetSourceAssetBundleURL(string url)
		{
			baseURL = url;
		}

		// バンドルはサーバーのフォルダなので、読むマニフェストはない
		public static IEnumerator Initialize()
		{
			Debug.Log("AssetBundleManager: bundles are folders under " + baseURL);
			return null;
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
		{
			return new AssetBundleLoadAssetOperation(baseURL + assetBundleName + "/" + assetName + ".png", assetName);
		}

		public static AssetBundleLoadAssetOperation LoadAssetAllAsync(string assetBundleName, string assetName, System.Type type)
		{
			return LoadAssetAsync(assetBundleName, assetName, type);
		}
	}
}

/*
 * Static helpers that create files, instantiate prefabs from Resources and build sprites from
 * image files under persistentDataPath. CreatePopup and CreateWindow each allow one live object,
 * tracked in App.nowPopupObj and App.nowWindowObj. They return null while one exists unless
 * isOverWrite destroys the old one first. GetSprite caches sprites by file name and, when asked to
 * overwrite, destroys the old sprite and texture before reloading.
 */
using System.IO;
using UnityEngine;

namespace VelriNex
{
    public static class Util
    {
        public static Vector2 center = new Vector2(0.5f, 0.5f);
        public static Texture2D tex;

        // 指定したファイルを作る. ディレクトリをハードコードしない為に用意.
        public static void Touch(string path)
        {
            if (!File.Exists(path))
            {
                // Close releases the handle that File.Create opens, leaving an empty file.
                File.Create(path).Close();
            }
        }

        public static GameObject CreateGameObject(string path , string name , Transform parent = null)
        {
            var prefab = Resources.Load<GameObject>(path);
            if(prefab == null)
            {
                Debug.Log("Not Found Prefab :"+path);
                // Returns the null prefab, so callers receive null.
                return prefab;
            }
            var gameObj = (GameObject)GameObject.Instantiate(prefab);
            gameObj.name = name;
            if (parent != null)
            {
                gameObj.transform.SetParent(parent);
            }
            return gameObj;
        }
		public static GameObject CreatePopup(string path , string name , Transform parent = null , bool isOverWrite = false)
        {
			var prefab = Resources.Load<GameObject>(path);
			if(prefab == null)
			{
				Debug.Log("Not Found Prefab :"+path);
				return prefab;
			}
			// Unity's object truth test treats a destroyed popup as absent even if the field was
			// never cleared.
			if(App.nowPopupObj)
			{
				if (isOverWrite)
                {
					// Destroy is deferred to the end of the frame, so the old popup remains
					// alongside the new one until then.
					GameObject.Destroy(App.nowPopupObj); 
				}
                else
                {
					return null;
                }
			}
			var gameObj = (GameObject)GameObject.Instantiate(prefab);
			gameObj.name = name;
			if (parent != null)
			{
				gameObj.transform.SetParent(parent);
			}
			App.nowPopupObj = gameObj;
            return gameObj;
        }
		
		public static GameObject CreateWindow(string path , string name , Transform parent = null , bool isOverWrite = false)
		{
			var prefab = Resources.Load<GameObject>(path);
			if(prefab == null)
			{
				Debug.Log("Not Found Prefab :"+path);
				return prefab;
			}
			if(App.nowWindowObj)
			{
				if (isOverWrite) {
					GameObject.Destroy (App.nowWindowObj); 
				} else {
					return null;
				}
			}
			var gameObj = (GameObject)GameObject.Instantiate(prefab);
			gameObj.name = name;
			if (parent != null)
			{
				gameObj.transform.SetParent(parent);
			}
			App.nowWindowObj = gameObj;
			return gameObj;
		}
		public static Sprite ImageToSprite(byte[] bytes , Vector2 pivot)
        {
            // The texture is kept in the static tex field and replaced on every call. LoadImage
            // resizes it to the decoded image's size, and pixelsPerUnit 1 makes one pixel one
            // world unit.
            tex = new Texture2D(16, 16, TextureFormat.RGBA32, false);
			tex.LoadImage(bytes);
			tex.filterMode = FilterMode.Trilinear;
			return Sprite.Create(tex , new Rect( 0f , 0f , tex.width , tex.height ) , pivot , 1f );
		}
		public static Sprite GetSprite(string file , Vector2 pivot , bool isOverWrite = false)
        {
			string key = file;

			// A cached sprite is returned even when pivot differs from the one used when it was
			// built.
			if(!isOverWrite && sprites.ContainsKey(key))
			{
				return sprites[key];
			}
			string path = Application.persistentDataPath + "/" + file;
			if(!File.Exists(path))
			{
				Debug.Log ("Failed GetSprite : not found file : " + path);
				return null;
			}
			// The old texture and sprite are destroyed before replacement, so reloads do not leave
			// them in memory.
			if(sprites.ContainsKey(key))
			{
				GameObject.Destroy(sprites[key].texture);
				GameObject.Destroy(sprites[key]);
				sprites[key] = ImageToSprite(File.ReadAllBytes(path) , pivot);
			} else {
				sprites.Add(key , ImageToSprite(File.ReadAllBytes(path) , pivot));
				// The name is set only on first add; a reloaded sprite does not get it.
				sprites[key].name = file;
			}
			return sprites[key];
		}

        /// <summary>
        /// Keyed by the file path relative to persistentDataPath.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, Sprite> sprites = new System.Collections.Generic.Dictionary<string, Sprite>();
    }
}

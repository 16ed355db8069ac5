/*
 * Renders this object's camera once into a temporary screen-sized texture and copies it into a
 * Texture2D while that texture is active. It then restores the camera and the active texture,
 * writes the PNG and calls back with true. The instance is whichever object ran Awake last.
 */
using UnityEngine;
using System;
using System.IO;

public class ScreenShotCamera : MonoBehaviour {

	public static ScreenShotCamera instance = null;

	void Awake(){
		instance = this;
	}

	//カメラの表示をImg/src.pngに保存する
	public void ScreenShot(Action<bool> callback){
		Camera cam = GetComponent<Camera>();
		RenderTexture rt = RenderTexture.GetTemporary(Screen.width, Screen.height);
		cam.targetTexture = rt;
		cam.Render();
		RenderTexture.active = rt;
		Texture2D tex = new Texture2D(Screen.width, Screen.height);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		cam.targetTexture = null;
		RenderTexture.active = null;
		RenderTexture.ReleaseTemporary(rt);
		File.WriteAllBytes(Application.persistentDataPath + "/Img/src.png", tex.EncodeToPNG());
		callback(true);
	}
}

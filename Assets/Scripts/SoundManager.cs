/*
 * Keeps one persistent SoundManager with a looping BGM source, three sound-effect sources and four
 * voice sources, all added in Awake. Play uses a Resources clip when the path's bare name is in
 * localFile. Otherwise it loads the file from persistentDataPath once and caches it in a static
 * dictionary. The clip then goes to PlayBGM when looping and to PlaySE otherwise. Update copies
 * mute and volume from the shared SoundVolume to the sources every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// サウンド管理用クラス
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	public SoundVolume volume = new SoundVolume();

	AudioSource BGMsource;
	AudioSource[] SEsources = new AudioSource[3];
	AudioSource[] VoiceSources = new AudioSource[4];

	public AudioClip[] BGM;
	public AudioClip[] SE;
	public AudioClip[] Voice;

	public static double soundAmountSize = 0;

	/// <summary>
	/// Names are compared with the path after "bgm/", "se/" and ".mp3" are removed; for example,
	/// "bgm/STAGE_1.mp3" loads Resources BGM/STAGE_1 when looping.
	/// </summary>
	string[] localFile = new string[] {
		"STAGE_1",
		"BOSS_battle"
	};

	//PlayIDとAudioClipをもってる連想配列
	static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
	
	public void Play(string path, bool isLoop = false, bool isOverWrite = false)
	{
		// isOverWrite skips both the built-in and the cache lookups, so the file is read again and
		// replaces the cached clip.
		if(isOverWrite == false)
		{
			string localName = path.Replace("bgm/", string.Empty).Replace("se/", string.Empty).Replace(".mp3", string.Empty);
			foreach(string name in localFile)
			{
				if(name == localName)
				{
					if(isLoop == true)
					{
						PlayBGM(Resources.Load<AudioClip>("BGM/" + name));
					}
					else
					{
						PlaySE(Resources.Load<AudioClip>("SE/" + name));
					}
					return;
				}
			}

			//既に読み込み済みだったら終了
			if(clips.ContainsKey(path) == true)
			{				
				// A null entry marks a load in progress, so a second call for the same path plays
				// nothing instead of starting another load.
				if(clips[path] == null)
				{
					Debug.Log("読み込み中:" + path);
					return;
				}
				else
				{
					if(isLoop == true)
					{
						PlayBGM(clips[path]);
					}
					else
					{
						PlaySE(clips[path]);
					}
					return;
				}
			}
		}

		StartCoroutine(GetAudioClip(path, isLoop));
	}
	
	
	IEnumerator GetAudioClip(string path, bool isLoop)
	{
		if(clips.ContainsKey(path) == false)
		{
			// The null placeholder lets Play see that a load is pending; on error it is removed,
			// so a later call tries again.
			clips.Add(path, null);
		}
		
		using (WWW www = new WWW("file://" + Application.persistentDataPath + "/" + path ) )
		{
			yield return www;
			
			// エラー判定
			if(www.error != null) 
			{
				clips.Remove(path);
				Debug.Log(www.error);
			}
			else
			{
				// soundAmountSize is static and only grows, adding the bytes of every file loaded.
				soundAmountSize += www.bytesDownloaded;

				// Loads a 2D clip that streams from the file.
				AudioClip clip = www.GetAudioClip(false, true);
				clip.name = path;
				clips[path] = clip;
				
				if(isLoop == true)
				{
					PlayBGM(clips[path]);
				}
				else
				{
					PlaySE(clips[path]);
				}
			}
		}
	}
	
	//Awake関数
	void Awake ()
	{
		if (instance != null) {

			Destroy(gameObject);
			return;
		
		} else {
			
			instance = this;
			DontDestroyOnLoad(gameObject);
			
			//BGM再生用のAudioSource追加
			BGMsource = gameObject.AddComponent<AudioSource>();
			BGMsource.loop = true; //BGMはループ再生にしちゃう
			
			//SE再生用のAudioSource追加
			for (int i=0; i<SEsources.Length; i++) {
				SEsources[i] = gameObject.AddComponent<AudioSource>();
			}
			
			//声再生用のAudioSource追加
			for (int i=0; i<VoiceSources.Length; i++) {
				VoiceSources[i] = gameObject.AddComponent<AudioSource>();
			}
		}
	}
	
	//Update関数
	void Update ()
	{
		if (instance == null) {
			instance = this;
		}
		
		//volumeの値から各々のミュートの状態を反映
		BGMsource.mute = volume.Mute; //ミュートをfalseにすると、ミュートを解除する
		
		foreach(AudioSource s in SEsources) {
			s.mute = volume.Mute; //ミュートをfalseにすると、ミュートを解除する
		}
		
		foreach(AudioSource s in VoiceSources) {
			s.mute = volume.Mute; //ミュートをfalseにすると、ミュートを解除する
		}
		
		//ついでにボリュームの調整もする
		BGMsource.volume = volume.BGM;
		
		foreach(AudioSource s in SEsources) {
			s.volume = volume.SE;
		}
	}
	
	//指定したAudioClipを流す
	public void PlayBGM(AudioClip ac)
	{
		// Asking for the clip already set does not restart it, so repeated Play calls keep the
		// music going.
		if (BGMsource.clip == ac) {
			return;
		}
		
		BGMsource.Stop();
		BGMsource.clip = ac;
		BGMsource.Play();
	}
	
	//BGMをストップ
	public void StopBGM()
	{
		BGMsource.Stop();
		BGMsource.clip = null; //クリップを外しておく
	}
	
	//指定したAudioClipをSEとして鳴らす
	public void PlaySE(AudioClip ac)
	{
		//まだ再生中じゃないSEスロットがあれば
		foreach(AudioSource s in SEsources) {
			// Takes the first idle source; when all three are busy, the effect is dropped.
			if(s.isPlaying == false) {
				s.clip = ac; //SEスロットにクリップ設定
				s.Play();    //再生
				return;      //ここでreturn
			}
		}
	}

	//SEを鳴らす。引数でSEバリエーションを指定。
	public void PlaySE(int id)
	{
		// Indices at or past the end of SE are ignored.
		if (id >= SE.Length) {
			return;
		}
		
		//まだ再生中じゃないSEスロットがあれば
		foreach(AudioSource s in SEsources) {
			if(s.isPlaying == false) {
				s.clip = SE[id]; //SEスロットにクリップ設定
				s.Play();        //再生
				return;          //ここでreturn
			}
		}
	}
	
	//SEストップ、SEスロットの始末
	public void StopSE()
	{
		foreach(AudioSource s in SEsources) {
			s.Stop();
			s.clip = null;
		}
	}
}



//-------------------------------------------------------------------------------
//	音量変更用クラス
//-------------------------------------------------------------------------------
[Serializable]
public class SoundVolume
{
	public bool Mute; //ミュート状態(true:ミュート中／false:ミュートしていない)
	
	/// <summary>
	/// NonSerialized keeps these levels out of Unity serialization, so only Mute is saved and shown
	/// in the inspector, and each instance starts from these defaults.
	/// </summary>
	[NonSerialized]
	public float BGM = 1.0f;
	[NonSerialized]
	public float Voice = 1.0f;
	[NonSerialized]
	public float SE = 0.9f;
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		BGM = 1.0f;
		Voice = 1.0f;
		SE = 0.9f;
		Mute = false;
	}
}

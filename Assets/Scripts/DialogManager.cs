/*
 * Builds one persistent dialog in code (headline, message and three buttons) and shows queued
 * requests one at a time at the main camera's position. Show packs each request with the labels
 * current at that moment and queues it, and Next displays the head of the queue only when nothing
 * is open. A button press closes the dialog, runs the request's callback with true for yes or
 * close and false for no, then shows the next request. SetLabel only affects requests made after
 * it, since each request keeps the label array it was given.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class DialogManager : MonoBehaviour {

	//ボタン名 0:はい 1:いいえ 2:閉じる
	private static readonly string[] BUTTON_NAMES = { "bt_yes", "bt_no", "bt_close" };

	private class DialogData {
		public string headline, message;
		public string[] labels;
		public bool isSelect;
		public Action<bool> callback;
	}

	public static DialogManager instance = null;

	private string[] labels = { "はい", "いいえ", "閉じる" };
	private Queue<DialogData> queue = new Queue<DialogData>();
	private DialogData now = null;

	private GameObject dialog;
	private TextMesh tmHeadline, tmMessage;
	private Button[] buttons = new Button[3];
	private Text[] buttonTexts = new Text[3];

	void Awake(){
		// Only the first instance survives and builds the dialog; any later copy destroys itself
		// before creating anything.
		if (DialogManager.instance != null){
			Destroy(gameObject);
			return;
		}
		DialogManager.instance = this;
		DontDestroyOnLoad(gameObject);
		gameObject.name = GetType().ToString();

		//ダイアログのオブジェクトを作る
		dialog = Create("Dialog", Vector3.zero, transform);
		tmHeadline = Create("Headline", new Vector3(0, 150, 0), dialog.transform).AddComponent<TextMesh>();
		tmMessage = Create("Message", new Vector3(0, 50, 0), dialog.transform).AddComponent<TextMesh>();
		for (int i = 0; i < BUTTON_NAMES.Length; i++){
			// Copied on each pass because the lambda would otherwise capture the shared loop
			// variable and see its last value; yes and close give true, no gives false.
			bool res = (i != 1);
			// x is -120 for yes, 120 for no and 0 for close.
			GameObject obj = Create(BUTTON_NAMES[i], new Vector3(i == 2 ? 0 : i * 240 - 120, -150, 0), dialog.transform);
			obj.AddComponent<Image>();
			buttons[i] = obj.AddComponent<Button>();
			buttons[i].onClick.AddListener(() => OnButton(res));
			buttonTexts[i] = Create("Text", Vector3.zero, obj.transform).AddComponent<Text>();
		}
		dialog.SetActive(false);
	}

	GameObject Create(string name, Vector3 pos, Transform parent){
		GameObject obj = new GameObject(name);
		obj.transform.SetParent(parent);
		obj.transform.localPosition = pos;
		return obj;
	}

	//次に表示するダイアログのボタン名
	public void SetLabel(string yes, string no, string close){
		labels = new string[] { yes, no, close };
	}

	//閉じるボタンだけのダイアログ(true)
	public void ShowSubmitDialog(string message, Action<bool> callback){
		Show(string.Empty, message, false, callback);
	}
	public void ShowSubmitDialog(string headline, string message, Action<bool> callback){
		Show(headline, message, false, callback);
	}

	//はい(true)/いいえ(false)のダイアログ
	public void ShowSelectDialog(string message, Action<bool> callback){
		Show(string.Empty, message, true, callback);
	}
	public void ShowSelectDialog(string headline, string message, Action<bool> callback){
		Show(headline, message, true, callback);
	}

	void Show(string headline, string message, bool isSelect, Action<bool> callback){
		DialogData d = new DialogData();
		d.headline = headline;
		d.message = message;
		d.labels = labels;
		d.isSelect = isSelect;
		d.callback = callback;
		//表示中なら順番待ち
		queue.Enqueue(d);
		Next();
	}

	void Next(){
		if (now != null || queue.Count == 0){
			return;
		}
		now = queue.Dequeue();
		Vector3 pos = Camera.main.transform.position;
		dialog.transform.position = new Vector3(pos.x, pos.y, -12f);
		tmHeadline.text = now.headline;
		tmMessage.text = now.message;
		for (int i = 0; i < buttons.Length; i++){
			buttonTexts[i].text = now.labels[i];
			// Select dialogs show yes and no and hide close; submit dialogs show only close.
			buttons[i].gameObject.SetActive(now.isSelect == (i != 2));
		}
		dialog.SetActive(true);
	}

	void OnButton(bool res){
		DialogData d = now;
		now = null;
		dialog.SetActive(false);
		//閉じてからコールバック(次のダイアログを開いてよい)
		if (d.callback != null){
			d.callback(res);
		}
		Next();
	}
}

/*
 * Forwards a Button click to the nearest IRecieverMessage on this object or its parents, passing
 * callFuncName, this GameObject and param. Nothing happens when no receiver is found.
 */
using UnityEngine;
using UnityEngine.UI;

//タッチされたら親(自分を含む)のIRecieverMessageに知らせる
public class RecieverMessageSender : MonoBehaviour {

	public string callFuncName;
	public string param;

	void Awake(){
		Button bt = GetComponent<Button>();
		if (bt != null){
			bt.onClick.AddListener(OnTouch);
		}
	}

	//InputManagerからSendMessageで呼ばれる
	void OnTouch(){
		IRecieverMessage reciever = GetComponentInParent<IRecieverMessage>();
		if (reciever != null){
			reciever.OnRecieve(callFuncName, gameObject, param);
		}
	}
}

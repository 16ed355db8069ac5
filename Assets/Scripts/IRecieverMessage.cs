/*
 * Called by RecieverMessageSender with its callFuncName, its GameObject and its param.
 */
using UnityEngine;

//RecieverMessageSenderからボタンのタッチを受け取る
public interface IRecieverMessage {
	void OnRecieve(string callFuncName, GameObject sender, string param);
}

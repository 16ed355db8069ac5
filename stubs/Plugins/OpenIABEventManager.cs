/*
 * Stand-in for OpenIAB's OpenIABEventManager: the object the native store sends its answers to.
 * Its message handlers turn those answers into the static events InAppBillingManager listens to.
 * A failure message reads "code|text".
 */
using System;
using System.Collections;
using UnityEngine;
using OnePF;

public class OpenIABEventManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<Inventory> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<Purchase> purchaseSucceededEvent;
	public static event Action<int, string> purchaseFailedEvent;
	public static event Action<Purchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static OpenIABEventManager instance;

	void Awake()
	{
		// Only records the instance; the real OpenIAB manager also names its object after its type
		// and keeps it across scene loads.
		instance = this;
	}

	// ストアの返事は次のフレームに届く
	internal static void Send(string method, string arg)
	{
		instance.StartCoroutine(instance.Later(method, arg));
	}

	IEnumerator Later(string method, string arg)
	{
		yield return null;
		SendMessage(method, arg);
	}

	public void OnBillingSupported(string empty)
	{
		if (billingSupportedEvent != null) billingSupportedEvent();
	}

	public void OnBillingNotSupported(string error)
	{
		if (billingNotSupportedEvent != null) billingNotSupportedEvent(error);
	}

	public void OnQueryInventorySucceeded(string json)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(new Inventory(json));
	}

	public void OnQueryInventoryFailed(string error)
	{
		if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error);
	}

	public void OnPurchaseSucceeded(string json)
	{
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(new Purchase(json));
	}

	public void OnPurchaseFailed(string message)
	{
		string[] s = message.Split(new[] { '|' }, 2);
		int code;
		int.TryParse(s[0], out code);
		if (purchaseFailedEvent != null) purchaseFailedEvent(code, s[s.Length - 1]);
	}

	public void OnConsumePurchaseSucceeded(string json)
	{
		if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(new Purchase(json));
	}

	public void OnConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
	}
}

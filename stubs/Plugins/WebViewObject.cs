/*
 * Stand-in for the web view plug-in (WebViewObject) that CARewardManager opens over the game.
 * It shows nothing: it records the URL it would show and prints what it is told.
 */
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string url;

	public void Init(Action<string> cb, bool transparent, string ua)
	{
		Debug.Log("WebViewObject: init");
	}

	public void SetVisibility(bool v)
	{
		Debug.Log("WebViewObject: visible " + v);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Debug.Log("WebViewObject: margins " + left + "," + top + "," + right + "," + bottom);
	}

	public void LoadURL(string url, string name)
	{
		this.url = url;
		Debug.Log("WebViewObject: load " + url);
	}
}

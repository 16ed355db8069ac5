/*
 * Stand-in for the local notification plug-in that BackGroundManager calls. It keeps what is
 * scheduled, by id, and prints it.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public static Dictionary<int, string> scheduled = new Dictionary<int, string>();

	public static void SendRepeatingNotification(int id, long delay, long interval, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
	{
		scheduled[id] = title + ": " + message + " (after " + delay + ", every " + interval + ")";
		Debug.Log("LocalNotification: scheduled " + id + " " + scheduled[id]);
	}

	public static void CancelNotification(int id)
	{
		scheduled.Remove(id);
		Debug.Log("LocalNotification: cancelled " + id);
	}
}

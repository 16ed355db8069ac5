// Stand-in for Unity's Input: the one finger the Host points, presses and releases (engine not available here)
using System;

namespace UnityEngine
{
	public static class Input
	{
		internal static GameObject pointed, pressedOn;
		static bool held, down, up, pressNext, releaseNext;

		internal static void Reset() { pointed = pressedOn = null; held = down = up = pressNext = releaseNext = false; }
		internal static void Press() { pressNext = true; pressedOn = pointed; }
		internal static void Release() { releaseNext = true; }

		// start of a frame: the pending press/release takes effect; a release on a Button clicks it
		internal static void Begin()
		{
			down = up = false;
			if (pressNext) { pressNext = false; down = held = true; }
			if (!releaseNext) return;
			releaseNext = false;
			up = true;
			held = false;
			var g = pointed;
			var b = g != null && g == pressedOn && g.activeInHierarchy ? g.GetComponent<UnityEngine.UI.Button>() : null;
			if (b != null && b.enabled && b.interactable)
			{
				try { b.onClick.Invoke(); }
				catch (Exception e) { Debug.LogError(e); }
			}
		}

		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		// the pointed object's place on the screen (the middle when there is none)
		public static Vector3 mousePosition
		{
			get
			{
				var cam = Camera.main;
				if (pointed == null || cam == null) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
				var p = cam.WorldToScreenPoint(pointed.transform.position);
				return new Vector3(p.x, p.y, 0);
			}
		}

		public static Touch[] touches
		{
			get
			{
				if (!held && !up) return new Touch[0];
				var p = mousePosition;
				return new[] { new Touch { phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : TouchPhase.Stationary, position = new Vector2(p.x, p.y) } };
			}
		}

		public static int touchCount { get { return touches.Length; } }
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}

// Stand-in for Unity's UnityEvent and UI components (Image, Text, Button, Slider, LayoutElement) (engine not available here)
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (var c in calls.ToArray()) c(); }
	}

	public abstract class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent { }
		/// <summary>
		/// Unlike Unity, where Button derives from Selectable and a false interactable stops clicks
		/// from reaching onClick, here interactable is a plain field that nothing in this class
		/// reads.
		/// </summary>
		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : MonoBehaviour
	{
		public class SliderEvent : UnityEvent<float> { }
		public float minValue = 0f, maxValue = 1f;
		public SliderEvent onValueChanged = new SliderEvent();
		float v;

		// like Unity: clamped to the range, onValueChanged only when the value changes
		public float value
		{
			get { return v; }
			set
			{
				float n = Mathf.Clamp(value, minValue, maxValue);
				if (n == v) return;
				v = n;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class LayoutElement : MonoBehaviour
	{
		public float minHeight;
	}
}

// Stand-in for Unity's Camera: an orthographic camera, 1 world unit a pixel by default; renders nothing (engine not available here)
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Rect rect { get; set; }
		public float orthographicSize { get; set; }
		public RenderTexture targetTexture { get; set; }

		public Camera() { rect = new Rect(0, 0, 1, 1); orthographicSize = Screen.height / 2f; }

		// the enabled Camera of an active MainCamera-tagged object
		public static Camera main
		{
			get
			{
				foreach (var g in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					var c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		float Scale { get { return orthographicSize * 2f / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * Scale, c.y + (p.y - Screen.height / 2f) * Scale, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var c = transform.position;
			return new Vector3((w.x - c.x) / Scale + Screen.width / 2f, (w.y - c.y) / Scale + Screen.height / 2f, w.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			var w = ScreenToWorldPoint(p);
			return new Ray(new Vector3(w.x, w.y, transform.position.z), new Vector3(0, 0, 1));
		}

		public void Render() { }
	}
}

// Stand-in for Unity's renderers, materials, TextMesh, Canvas and Animator: they hold state, nothing is drawn or animated (engine not available here)
namespace UnityEngine
{
	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		Material mat;
		[System.NonSerialized] Renderer owner;
		// like Unity, each renderer gets its own material on first use (also after Instantiate)
		public Material material
		{
			get { if (owner != this) { mat = mat == null ? new Material() : (Material)mat.Copy(); owner = this; } return mat; }
			set { mat = value; owner = this; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}

	public class Animator : Behaviour
	{
		public void Play(string stateName) { }
	}
}

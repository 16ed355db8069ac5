// Stand-in for Unity's colliders and raycasts: a ray hits the object the Host points at when it has an enabled collider (engine not available here)
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider { }

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D { }

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics
	{
		/// <summary>
		/// The ray and maxDistance are ignored, unlike Unity: at most one hit comes back, from the
		/// first enabled collider of the object Input points at.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			var g = Input.pointed;
			if (g != null && g.activeInHierarchy)
				foreach (var c in g.comps)
				{
					var k = c as Collider;
					if (k != null && k.enabled) return new[] { new RaycastHit { collider = k } };
				}
			return new RaycastHit[0];
		}
	}

	public static class Physics2D
	{
		static Collider2D Pointed()
		{
			var g = Input.pointed;
			if (g != null && g.activeInHierarchy)
				foreach (var c in g.comps)
				{
					var k = c as Collider2D;
					if (k != null && k.enabled) return k;
				}
			return null;
		}

		/// <summary>
		/// Origin and direction are ignored here as well.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D { collider = Pointed() }; }

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			var c = Pointed();
			return c == null ? new RaycastHit2D[0] : new[] { new RaycastHit2D { collider = c } };
		}
	}
}

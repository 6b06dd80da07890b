// Stand-in for the Unity engine (not Unity's code): 2D colliders and the Physics2D queries that the
// game's scripts call, on axis-aligned boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public abstract Bounds bounds { get; }

		public bool OverlapPoint(Vector2 point)
		{
			var b = bounds;
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}

		internal bool Overlaps(Collider2D other)
		{
			Bounds a = bounds, b = other.bounds;
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		public override Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, new Vector3(size.x, size.y, 0f)); } }
	}

	/// <summary>Marks a collider that moves: as in Unity, trigger messages need one on either side.</summary>
	public class Rigidbody2D : Component { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider { }

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		static IEnumerable<Collider2D> Colliders(int layerMask, float minDepth, float maxDepth)
		{
			return EngineHost.objects.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
				.SelectMany(o => o.components.OfType<Collider2D>())
				.Where(c => c.enabled && c.transform.position.z >= minDepth && c.transform.position.z <= maxDepth);
		}

		/// <summary>Of several colliders at the point, the one with the lowest z, as in Unity.</summary>
		public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1)
		{
			return Colliders(layerMask, float.NegativeInfinity, float.PositiveInfinity).Where(c => c.OverlapPoint(point))
				.OrderBy(c => c.transform.position.z).FirstOrDefault();
		}

		/// <summary>Sweeps the box from origin along direction; the angle is not simulated.</summary>
		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
		{
			var end = origin + direction * distance;
			var swept = new Bounds(new Vector3((origin.x + end.x) / 2, (origin.y + end.y) / 2),
				new Vector3(size.x + Mathf.Abs(end.x - origin.x), size.y + Mathf.Abs(end.y - origin.y)));
			var hit = Colliders(layerMask, minDepth, maxDepth).FirstOrDefault(c =>
				c.bounds.min.x <= swept.max.x && swept.min.x <= c.bounds.max.x && c.bounds.min.y <= swept.max.y && swept.min.y <= c.bounds.max.y);
			return hit == null ? default(RaycastHit2D) : new RaycastHit2D { collider = hit, point = hit.bounds.center, distance = 0f };
		}
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

		/// <summary>Unity's built-in layers keep their numbers; the project's own layers take the next free user layer the first time they are named.</summary>
		public static int NameToLayer(string layerName)
		{
			if (!names.Contains(layerName)) names.Add(layerName);
			return names.IndexOf(layerName);
		}

		public static int GetMask(params string[] layerNames) { return layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n)); }
	}
}

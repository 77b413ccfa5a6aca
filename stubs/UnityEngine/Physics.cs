// Stand-in for the game engine (UnityEngine), not the engine itself: 2D colliders, bodies that
// fall and move, overlap queries and contact messages. No contact solving.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		internal virtual bool Meets(Vector2 p, float r) => false;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override bool Meets(Vector2 p, float r) =>
			Vector2.Distance(p, transform.position) <= r + radius * Math.Abs(transform.localScale.x);
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override bool Meets(Vector2 p, float r)
		{
			Vector2 c = transform.position;
			float hx = size.x * Math.Abs(transform.localScale.x) / 2, hy = size.y * Math.Abs(transform.localScale.y) / 2;
			Vector2 nearest = new Vector2(Mathf.Clamp(p.x, c.x - hx, c.x + hx), Mathf.Clamp(p.y, c.y - hy, c.y + hy));
			return Vector2.Distance(p, nearest) <= r;
		}
		internal float Reach => Math.Max(size.x * Math.Abs(transform.localScale.x), size.y * Math.Abs(transform.localScale.y)) / 2;
	}

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public float gravityScale = 1;
		public Vector2 velocity;
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
			velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
	}

	public static class Physics2D
	{
		internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		static List<Collider2D> Live() => Engine.SceneObjects<Collider2D>().Where(c => c.enabled).ToList();

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => Live().Where(c => c.Meets(point, radius)).ToArray();
		public static Collider2D[] OverlapPointAll(Vector2 point) => OverlapCircleAll(point, 0);
		public static Collider2D OverlapPoint(Vector2 point) => OverlapPointAll(point).FirstOrDefault();

		static bool Touch(Collider2D a, Collider2D b)
		{
			if (a is CircleCollider2D ca) return b.Meets(a.transform.position, ca.radius * Math.Abs(a.transform.localScale.x));
			if (b is CircleCollider2D) return Touch(b, a);
			BoxCollider2D ba = (BoxCollider2D)a, bb = (BoxCollider2D)b;
			// Two boxes count as touching when their centres lie within the sum of their half
			// longest sides, which is a circle test; Unity tests the boxes' actual shapes.
			return Vector2.Distance(ba.transform.position, bb.transform.position) <= ba.Reach + bb.Reach;
		}

		/// <summary>Moves the bodies that are not kinematic, then sends the contacts that began.</summary>
		internal static void Step()
		{
			List<Collider2D> all = Live();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			foreach (Rigidbody2D body in Engine.SceneObjects<Rigidbody2D>().ToList())
			{
				if (body.isKinematic) continue;
				body.velocity += new Vector2(0, -9.81f * body.gravityScale * Time.deltaTime);
				body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
				foreach (Collider2D mine in all.Where(c => c.gameObject == body.gameObject))
					foreach (Collider2D other in all)
						if (other.gameObject != body.gameObject && Touch(mine, other))
							now.Add(mine.GetHashCode() < other.GetHashCode() ? (mine, other) : (other, mine));
			}
			foreach (var pair in now.Where(p => !contacts.Contains(p)).ToList())
			{
				// Only the Enter messages are sent here; Unity also sends the Stay and Exit ones.
				string message = pair.Item1.isTrigger || pair.Item2.isTrigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D";
				Deliver(pair.Item1, pair.Item2, message);
				Deliver(pair.Item2, pair.Item1, message);
			}
			contacts.Clear();
			contacts.UnionWith(now);
		}

		static void Deliver(Collider2D to, Collider2D other, string message)
		{
			if (!to || !other) return;
			object argument = message == "OnTriggerEnter2D" ? other : new Collision2D { collider = other };
			foreach (MonoBehaviour m in to.gameObject.components.OfType<MonoBehaviour>().ToList())
				if (!m.destroyed) Engine.Send(m, message, argument);
		}
	}
}

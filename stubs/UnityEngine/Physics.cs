// Stand-in for UnityEngine's physics (Unity is not available here): there is no physics engine.
// Colliders and Rigidbody keep the values set on them; collisions and triggers happen only where
// the game or the host calls OnTriggerEnter/OnCollisionEnter. Queries find nothing unless the host,
// standing for the engine, answers them through Physics.Sweep; the host leaves out the contacts of
// the pairs that Physics.IgnoreCollision keeps (Physics.Ignored).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;

		// As in Unity, a collider that is disabled loses the pairs it ignores.
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; if (!value) Physics.Forget(this); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;

		// the box around the collider's position, scaled with its transform (not rotated)
		public override Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class WheelCollider : Collider
	{
		public bool isGrounded { get; set; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { }
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) { }
	}

	public class Collision
	{
		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		// As in Unity: the object of the rigidbody hit (a car's root), else the collider's.
		public Transform transform { get { return Body(collider); } }
		public GameObject gameObject { get { return collider == null ? null : Body(collider).gameObject; } }

		internal static Transform Body(Collider collider)
		{
			if (collider == null) return null;
			Rigidbody body = collider.GetComponentInParent<Rigidbody>();
			return body != null ? body.transform : collider.transform;
		}
	}

	public struct ContactPoint
	{
		public Vector3 normal { get; set; }
	}

	public struct RaycastHit
	{
		public float distance { get; set; }
		public Collider collider { get; set; }

		// As in Unity: the transform of the rigidbody that the collider belongs to, else the collider's.
		public Transform transform { get { return Collision.Body(collider); } }
	}

	public struct LayerMask
	{
		public int value { get; set; }

		public static implicit operator int(LayerMask mask) { return mask.value; }
	}

	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0,
		Continuous = 1,
		ContinuousDynamic = 2
	}

	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
		Extrapolate = 2
	}

	public class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		/// <summary>
		/// The host's answer to a query, standing for the engine (null: queries find nothing): the
		/// colliders on the mask's layers within radius of the segment from start to end, nearest to
		/// start first, each with its distance from start (0 for one that holds start).
		/// </summary>
		public static Func<Vector3, Vector3, float, int, RaycastHit[]> Sweep;

		static RaycastHit[] Find(Vector3 start, Vector3 end, float radius, int layerMask)
		{
			return Sweep == null ? new RaycastHit[0] : Sweep(start, end, radius, layerMask);
		}

		// A ray does not find a collider that it starts in.
		static bool First(RaycastHit[] hits, out RaycastHit hitInfo)
		{
			hitInfo = Array.Find(hits, h => h.distance > 0f);
			return hitInfo.collider != null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return First(Find(origin, origin + direction.normalized * maxDistance, 0f, layerMask), out hitInfo);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return First(Find(start, end, 0f, layerMask), out hitInfo);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Array.ConvertAll(Find(position, position, radius, layerMask), h => h.collider);
		}

		// Fills results with the hits (those the sphere starts in too) that it holds; returns their count.
		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = Find(origin, origin + direction.normalized * maxDistance, radius, layerMask);
			int count = Math.Min(hits.Length, results.Length);
			Array.Copy(hits, results, count);
			return count;
		}

		// The pairs of colliders that do not touch, each both ways.
		static readonly HashSet<(Collider, Collider)> s_Ignored = new HashSet<(Collider, Collider)>();

		/// <summary>Whether the two colliders do not touch (the host, standing for the engine, asks).</summary>
		public static bool Ignored(Collider collider1, Collider collider2)
		{
			return s_Ignored.Contains((collider1, collider2));
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			IgnoreCollision(collider1, collider2, true);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore)
			{
				s_Ignored.Add((collider1, collider2));
				s_Ignored.Add((collider2, collider1));
			}
			else
			{
				s_Ignored.Remove((collider1, collider2));
				s_Ignored.Remove((collider2, collider1));
			}
		}

		// As in Unity, a collider disabled or deactivated loses the pairs it ignores.
		internal static void Forget(Collider collider)
		{
			s_Ignored.RemoveWhere(p => ReferenceEquals(p.Item1, collider) || ReferenceEquals(p.Item2, collider));
		}
	}
}

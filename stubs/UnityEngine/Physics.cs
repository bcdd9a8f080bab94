// Stand-in for UnityEngine's physics (Unity is not available here): there is no physics engine.
// Colliders and Rigidbody keep the values set on them; queries find nothing; collisions and
// triggers happen only where the game or the host calls OnTriggerEnter/OnCollisionEnter.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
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
		public Transform transform { get { return collider?.transform; } }
		public GameObject gameObject { get { return collider?.gameObject; } }
	}

	public struct ContactPoint
	{
		public Vector3 normal { get; set; }
	}

	public struct RaycastHit
	{
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider?.transform; } }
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

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }

		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask) { return 0; }

		public static void IgnoreCollision(Collider collider1, Collider collider2) { }

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }
	}
}

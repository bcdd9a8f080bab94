// Stand-in for UnityEngine's rendering components (Unity is not available here): Renderer family,
// Camera and Canvas are inert; they keep the values set on them and draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;

		public bool enabled { get; set; } = true;

		// Unity gives each renderer its own material instance on first use.
		public Material material
		{
			get { return m_Material ?? (m_Material = new Material()); }
			set { m_Material = value; }
		}

		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		// the first enabled camera tagged "MainCamera" in the scene
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// a plain perspective projection (60 degrees vertical) from the camera's transform
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = transform.InverseTransformPoint(position);
			if (p.z == 0f) return new Vector3(0.5f, 0.5f, 0f);
			float f = 1f / (float)System.Math.Tan(30f * Mathf.Deg2Rad);
			float aspect = Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;
			return new Vector3(0.5f + p.x * f / aspect / p.z * 0.5f, 0.5f + p.y * f / p.z * 0.5f, p.z);
		}
	}

	public class Canvas : Behaviour
	{
	}
}

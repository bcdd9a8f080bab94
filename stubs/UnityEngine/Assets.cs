// Stand-in for UnityEngine's asset classes (Unity is not available here): ScriptableObject and
// TextAsset are real; Sprite, Texture, AudioClip, Material and Mesh are inert placeholders
// that keep the values set on them.
using System;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type) { return CreateInstance(type, ""); }

		internal static ScriptableObject CreateInstance(Type type, string name)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = name;
			Host.Made(so);
			return so;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset() : this(new byte[0]) { }

		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public override string ToString() { return text; }
	}

	public class Sprite : Object
	{
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class AudioClip : Object
	{
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }

		public void SetTexture(string name, Texture value) { if (name == "_MainTex") mainTexture = value; }
	}

	// As in Unity, vertices and colors32 are copied in and out: a change shows once assigned back.
	public class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];
		private Color32[] m_Colors32 = new Color32[0];

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Color32[] colors32 { get { return (Color32[])m_Colors32.Clone(); } set { m_Colors32 = (Color32[])value.Clone(); } }
	}
}

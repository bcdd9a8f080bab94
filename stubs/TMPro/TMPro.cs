// Stand-in for the TextMesh Pro text components (the package is not available here): TMP_Text with
// its text and text info, TextMeshProUGUI (UI label) and TextMeshPro (3D label with a mesh). No
// glyphs are laid out: the text is kept as set, and the text info holds no characters.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public struct TMP_CharacterInfo
	{
		public char character;
		public int vertexIndex;
	}

	public struct TMP_MeshInfo
	{
		public Color32[] colors32;
	}

	public class TMP_TextInfo
	{
		public int characterCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { colors32 = new Color32[0] } };
	}

	public class TMP_Text : MaskableGraphic
	{
		[SerializeField] private string m_text = string.Empty;
		private readonly TMP_TextInfo m_TextInfo = new TMP_TextInfo();

		public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
		public TMP_TextInfo textInfo { get { return m_TextInfo; } }
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text
	{
		private Mesh m_Mesh;

		public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } }
	}
}

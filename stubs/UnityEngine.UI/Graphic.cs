// Stand-in for Unity's UI graphics (Unity is not available here): Graphic, MaskableGraphic, Image
// and Text. Nothing is drawn; each keeps the values set on it (colour, sprite, fill, text) so that a
// run can read them back.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		// Sizes the image to its sprite; there is no layout here.
		public virtual void SetNativeSize() { }
	}

	public class Text : MaskableGraphic
	{
		private const float LineHeight = 14f;

		[SerializeField] private string m_Text = string.Empty;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }

		// No font is laid out: one fixed line height per line of text.
		public float preferredHeight
		{
			get { return m_Text.Length == 0 ? 0f : (m_Text.Split('\n').Length) * LineHeight; }
		}
	}
}

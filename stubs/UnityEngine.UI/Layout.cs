// Stand-in for Unity's UI layout and effect components (Unity is not available here):
// CanvasScaler, GridLayoutGroup, Mask, Outline and GraphicRaycaster. No layout, masking, effect or
// raycast is computed; they keep the values set on them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		[SerializeField] private float m_MatchWidthOrHeight;

		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
		public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
	}

	public class GridLayoutGroup : UIBehaviour { }

	public class Mask : UIBehaviour
	{
		[SerializeField] private bool m_ShowMaskGraphic = true;

		public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
	}

	public class Outline : UIBehaviour { }

	public class GraphicRaycaster : UIBehaviour { }
}

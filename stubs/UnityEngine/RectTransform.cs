// Stand-in for UnityEngine.RectTransform (Unity is not available here): a Transform that keeps the
// UI layout values (anchors, pivot, anchored position, size) set on it; no layout is computed.
namespace UnityEngine
{
	/// <summary>
	/// Only keeps the layout values: rect is built from pivot and sizeDelta alone, where Unity also
	/// stretches it by the anchors' share of the parent's rect.
	/// </summary>
	public class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition { get; set; }
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

		public Rect rect
		{
			get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
			set
			{
				Vector2 d = value - offsetMin;
				sizeDelta -= d;
				anchoredPosition += new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y)); }
			set
			{
				Vector2 d = value - offsetMax;
				sizeDelta += d;
				anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
			}
		}

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			if (other is RectTransform r)
			{
				anchorMin = r.anchorMin;
				anchorMax = r.anchorMax;
				pivot = r.pivot;
				anchoredPosition = r.anchoredPosition;
				sizeDelta = r.sizeDelta;
			}
		}
	}
}

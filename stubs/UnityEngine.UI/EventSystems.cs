// Stand-in for Unity's UnityEngine.EventSystems (Unity is not available here): the base of the UI
// components, the EventSystem that keeps the selected object, and the pointer data and handler
// interfaces. No input is read: the host raises pointer events by calling the handlers.
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public Vector2 delta;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class EventSystem : UIBehaviour
	{
		private static EventSystem s_Current;
		private GameObject m_Selected;

		// The enabled EventSystem (null when the scene holds none).
		public static EventSystem current { get { return s_Current; } set { s_Current = value; } }

		public GameObject currentSelectedGameObject { get { return m_Selected; } }

		public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }

		void OnEnable()
		{
			if (s_Current == null) s_Current = this;
		}

		void OnDisable()
		{
			if (s_Current == this) s_Current = null;
		}
	}
}

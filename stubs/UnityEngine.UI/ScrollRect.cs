// Stand-in for Unity's UI ScrollRect (Unity is not available here): keeps its content, scroll
// settings, position and velocity as set; nothing scrolls by itself, and onValueChanged is a real
// UnityEvent that the host may invoke.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] private float m_ScrollSensitivity = 1f;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		private Vector2 m_NormalizedPosition;
		private Vector2 m_Velocity;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		/// <summary>
		/// Setting normalizedPosition or either axis only stores the value here, while Unity's
		/// setters also move the content to that position.
		/// </summary>
		public Vector2 normalizedPosition { get { return m_NormalizedPosition; } set { m_NormalizedPosition = value; } }

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { m_NormalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { m_NormalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}
	}
}

// Stand-in for Unity's UI controls (Unity is not available here): Selectable, Button, Toggle,
// ToggleGroup, InputField, Scrollbar and Slider. Nothing is drawn and no input is read; the
// controls keep their values and fire their UnityEvents when those values change, and the host
// "clicks" through onClick.Invoke() / OnPointerClick or by setting isOn, text or value.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;
		[NonSerialized] private Image m_Image;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// The target graphic: the Image of this object, as a control made in the editor has one.
		public Image image
		{
			get
			{
				if (m_Image == null) m_Image = GetComponent<Image>();
				if (m_Image == null) m_Image = gameObject.AddComponent<Image>();
				return m_Image;
			}
			set { m_Image = value; }
		}

		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		// A click: runs onClick when the button is active and interactable.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && interactable) m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField] private ToggleGroup m_Group;
		[SerializeField] private bool m_IsOn;

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.m_Toggles.Remove(this);
				m_Group = value;
				if (m_Group != null && IsActive()) m_Group.Register(this);
				if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this);
			}
		}

		// Setting a new value fires onValueChanged; turning on a toggle of a group turns the others off.
		// The last toggle on in an active group stays on (and still fires) unless the group allows switching off.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (!m_IsOn && m_Group != null && IsActive() && !m_Group.m_AllowSwitchOff && !m_Group.AnyTogglesOn()) m_IsOn = true;
				if (m_IsOn && m_Group != null) m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && interactable) isOn = !isOn;
		}

		void OnEnable()
		{
			if (m_Group != null) m_Group.Register(this);
		}

		void OnDisable()
		{
			if (m_Group != null) m_Group.m_Toggles.Remove(this);
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> m_Toggles = new List<Toggle>();
		// Unity's allowSwitchOff: off, as a new group has it, but while SetAllTogglesOff runs.
		internal bool m_AllowSwitchOff;

		internal void Register(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in m_Toggles.ToArray())
				if (t != toggle && t != null) t.isOn = false;
		}

		internal bool AnyTogglesOn()
		{
			return m_Toggles.Exists(t => t != null && t.isOn);
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			List<Toggle> on = new List<Toggle>();
			foreach (Toggle t in m_Toggles)
				if (t != null && t.isOn) on.Add(t);
			return on;
		}

		public void SetAllTogglesOff()
		{
			m_AllowSwitchOff = true;
			foreach (Toggle t in m_Toggles.ToArray())
				if (t != null) t.isOn = false;
			m_AllowSwitchOff = false;
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] private string m_Text = string.Empty;
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		// Setting a different text fires onValueChanged; the host ends an edit with onEndEdit.Invoke(text).
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? string.Empty;
				if (m_Text == v) return;
				m_Text = v;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] private float m_Value;
		[SerializeField] private float m_Size = 0.2f;

		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// Kept between minValue and maxValue; a change fires onValueChanged.
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (m_Value == v) return;
				m_Value = v;
				m_OnValueChanged.Invoke(m_Value);
			}
		}
	}
}

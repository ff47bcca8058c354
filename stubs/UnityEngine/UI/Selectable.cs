// Engine stand-in: uGUI controls (Selectable, Button, Toggle with ToggleGroup, Scrollbar, ScrollRect, InputField) with Unity's logic.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
		public Animator animator { get { return GetComponent<Animator>(); } }
		/// <summary>
		/// Only the field is read here, unlike Unity, where IsInteractable also returns false when
		/// an enclosing CanvasGroup blocks interaction.
		/// </summary>
		public virtual bool IsInteractable() { return m_Interactable; }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
		void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
		/// <summary>
		/// Unity's OnSubmit also plays the pressed colour transition after Press; this stub only
		/// raises onClick.
		/// </summary>
		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public Graphic graphic;
		[SerializeField] ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }
		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		protected override void OnEnable() { SetToggleGroup(m_Group, false); }
		protected override void OnDisable() { SetToggleGroup(null, false); }

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup old = m_Group;
			if (m_Group != null) m_Group.UnregisterToggle(this);
			if (setMemberValue) m_Group = newGroup;
			if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
			if (newGroup != null && newGroup != old && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		/// <summary>
		/// This stub never shows or hides the graphic field when the value changes, unlike Unity,
		/// which fades it in or out with isOn.
		/// </summary>
		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
			{
				m_IsOn = true;
				m_Group.NotifyToggleOn(this);
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		[NonSerialized] List<Toggle> m_Toggles;
		List<Toggle> Toggles { get { return m_Toggles ?? (m_Toggles = new List<Toggle>()); } }
		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void NotifyToggleOn(Toggle toggle)
		{
			if (toggle == null || !Toggles.Contains(toggle))
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
			foreach (Toggle t in Toggles.ToArray()) if (t != toggle) t.isOn = false;
		}
		public void UnregisterToggle(Toggle toggle) { Toggles.Remove(toggle); }
		public void RegisterToggle(Toggle toggle) { if (!Toggles.Contains(toggle)) Toggles.Add(toggle); }
		public bool AnyTogglesOn() { return Toggles.Find(x => x.isOn) != null; }
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { BottomToTop }
		[Serializable] public class ScrollEvent : UnityEvent<float> { }
		[SerializeField] Direction m_Direction;
		[SerializeField] float m_Value;
		[SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();
		public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public float value
		{
			get { return m_Value; }
			// Setting the value moves no handle here, unlike Unity, whose scrollbar repositions
			// its handle rect to match the value.
			set
			{
				float v = Mathf.Clamp01(value);
				if (v == m_Value) return;
				m_Value = v;
				m_OnValueChanged.Invoke(this.value);
			}
		}
	}

	// Keeps the normalized position (1 = top/right... as Unity: 0 = left/bottom), moves the content
	// (assumed a child of the viewport) and keeps the vertical scrollbar in step both ways.
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_Content, m_Viewport;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] Scrollbar m_VerticalScrollbar;
		[SerializeField] Vector2 m_Normalized = new Vector2(0f, 1f);
		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar; } set { Listen(m_VerticalScrollbar, value, SetVerticalNormalizedPosition); m_VerticalScrollbar = value; } }

		void SetVerticalNormalizedPosition(float value) { SetNormalizedPosition(value, 1); }
		void Listen(Scrollbar old, Scrollbar now, UnityAction<float> a)
		{
			if (!IsActive()) return;
			if (old != null) old.onValueChanged.RemoveListener(a);
			if (now != null) now.onValueChanged.AddListener(a);
		}
		protected override void OnEnable()
		{
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
		}
		protected override void OnDisable()
		{
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
		}

		void SetNormalizedPosition(float value, int axis)
		{
			value = Mathf.Clamp01(value);
			if (m_Normalized[axis] == value) return;
			m_Normalized[axis] = value;
			RectTransform view = m_Viewport != null ? m_Viewport : transform as RectTransform;
			if (m_Content != null && view != null)
			{
				Vector3 lp = m_Content.localPosition;
				float hidden = m_Content.rect.size[axis] * m_Content.localScale[axis] - view.rect.size[axis];
				float contentMin = lp[axis] + m_Content.rect.min[axis] * m_Content.localScale[axis];
				lp[axis] += view.rect.min[axis] - value * hidden - contentMin;
				m_Content.localPosition = lp;
			}
			if (axis == 1 && m_VerticalScrollbar != null) m_VerticalScrollbar.value = value;
		}
	}

	public class InputField : Selectable
	{
		[SerializeField] Text m_TextComponent;
		[SerializeField] string m_Text = "";
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		// Setting the text shows it in the label (the text component, else a Text on the same object).
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (v == m_Text) return;
				m_Text = v;
				Text label = m_TextComponent != null ? m_TextComponent : GetComponent<Text>();
				if (label != null) label.text = v;
			}
		}
	}
}

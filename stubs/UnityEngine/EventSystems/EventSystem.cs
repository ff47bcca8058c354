// Engine stand-in: UnityEngine.EventSystems (UIBehaviour, EventSystem, event data, pointer handler interfaces; no raycasting).
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnRectTransformDimensionsChange() { }
		protected virtual void OnTransformParentChanged() { }
		protected virtual void OnCanvasHierarchyChanged() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
		public bool IsDestroyed() { return this == null; }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem s_Current, s_Default;
		// The live one, else a loose default (the stand-in has no input modules or raycasters).
		public static EventSystem current
		{
			get { return s_Current != null ? s_Current : (s_Default ?? (s_Default = new EventSystem())); }
			set { s_Current = value; }
		}
		GameObject m_Selected;
		public GameObject currentSelectedGameObject { get { return m_Selected; } }
		public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }
		public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
		// No UI raycasts in the stand-in: the pointer is never reported over a UI element.
		public bool IsPointerOverGameObject(int pointerId) { return false; }
		protected override void OnEnable() { s_Current = this; }
		protected override void OnDisable() { if (s_Current == this) s_Current = null; }
	}

	public abstract class BaseRaycaster : UIBehaviour { }

	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual void Reset() { m_Used = false; }
		public virtual void Use() { m_Used = true; }
		public virtual bool used { get { return m_Used; } }
	}

	public class BaseEventData : AbstractEventData
	{
		readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
		public GameObject selectedObject { get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; } }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerEnter, pointerPress, rawPointerPress, pointerDrag;
		public int pointerId = -1, clickCount;
		public Vector2 position, delta, pressPosition;
		public float clickTime;
		public bool eligibleForClick, dragging;
		public InputButton button;
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
}

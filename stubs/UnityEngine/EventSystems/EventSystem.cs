// Engine stand-in: UnityEngine.EventSystems (UIBehaviour, EventSystem, event data, pointer handler interfaces; no raycasting).

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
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
		// No UI raycasts in the stand-in: the pointer is never reported over a UI element.
		public bool IsPointerOverGameObject(int pointerId) { return false; }
		protected override void OnEnable() { s_Current = this; }
		protected override void OnDisable() { if (s_Current == this) s_Current = null; }
	}

	public class BaseEventData { }

	public class PointerEventData : BaseEventData { }

	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}

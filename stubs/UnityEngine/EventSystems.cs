// Stand-in for the Unity engine: EventSystems handler interfaces, event data and the EventSystem (no input reaches it here).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used => m_Used;

        public virtual void Use() => m_Used = true;

        public virtual void Reset() => m_Used = false;
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = null; this.eventSystem = eventSystem; }

        public EventSystem eventSystem { get; }

        public object currentInputModule { get; }

        public GameObject selectedObject
        {
            get => eventSystem?.currentSelectedGameObject;
            set => eventSystem?.SetSelectedGameObject(value, this);
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public int pointerId { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerDrag { get; set; }
        public Camera pressEventCamera { get; set; }
        public Camera enterEventCamera { get; set; }
        public bool dragging { get; set; }
        public Vector2 scrollDelta { get; set; }
        public List<GameObject> hovered { get; set; } = new List<GameObject>();
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_current;

        // The most recently enabled EventSystem, as in Unity.
        public static EventSystem current
        {
            get => s_current != null ? s_current : null;
            set => s_current = value;
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public bool alreadySelecting { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        // The old selection hears OnDeselect and the new one OnSelect.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == currentSelectedGameObject) return;
            alreadySelecting = true;
            try
            {
                // Every handler component is called, disabled ones too; Unity sends select events
                // only to behaviours that are active and enabled.
                if (currentSelectedGameObject != null)
                    foreach (IDeselectHandler h in currentSelectedGameObject.GetComponents<IDeselectHandler>()) h.OnDeselect(pointer);
                currentSelectedGameObject = selected;
                if (selected != null)
                    foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>()) h.OnSelect(pointer);
            }
            finally { alreadySelecting = false; }
        }

        private void OnEnable() => s_current = this;

        private void OnDisable()
        {
            // Disabling the current system leaves current null here even when another is enabled;
            // Unity falls back to another enabled EventSystem.
            if (s_current == this) s_current = null;
        }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
}

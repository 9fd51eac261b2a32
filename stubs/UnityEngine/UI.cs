// Stand-in for the Unity engine: UnityEngine.UI widgets as plain state plus UnityEvents that really call their listeners. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ICanvasElement { }

    public interface ILayoutElement { }

    public interface ILayoutGroup { }

    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        private UnityAction m_OnDirtyVertsCallback;
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } }
        }

        public bool raycastTarget { get; set; } = true;

        public virtual Material material { get; set; }

        public RectTransform rectTransform => (RectTransform)transform;

        public Canvas canvas => GetComponentInParent<Canvas>();

        public void RegisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertsCallback += action;

        public void UnregisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertsCallback -= action;

        // What would be redrawn: here only the callbacks hear of it.
        public virtual void SetVerticesDirty() => m_OnDirtyVertsCallback?.Invoke();

        public virtual void SetAllDirty() => SetVerticesDirty();
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Text : MaskableGraphic, ILayoutElement
    {
        private string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
            }
        }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; }

        public bool supportRichText { get; set; } = true;
    }

    public class Image : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite sprite { get; set; }

        public Type type { get; set; }

        public float fillAmount { get; set; } = 1f;

        public bool preserveAspect { get; set; }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which resizes the rect to the sprite's native
        /// pixel size.
        /// </summary>
        public void SetNativeSize() { }

        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) => true;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }

        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;

        public Graphic targetGraphic { get; set; }

        /// <summary>
        /// Only the flag and the active state count in this stub, unlike Unity, which also blocks
        /// interaction under a parent CanvasGroup whose interactable is off.
        /// </summary>
        public bool IsInteractable() => interactable && isActiveAndEnabled;

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        // A click on an active, interactable button calls its listeners.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks in this stub because eventData is ignored, unlike Unity,
            // which reacts only to the left button.
            if (IsInteractable()) m_OnClick.Invoke();
        }

        public virtual void OnSubmit(BaseEventData eventData) => OnPointerClick(null);
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public Graphic graphic { get; set; }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (notify) onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) isOn = !isOn;
        }

        public virtual void OnSubmit(BaseEventData eventData) => OnPointerClick(null);
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string m_Text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();

        public int characterLimit { get; set; }

        public Text textComponent { get; set; }

        public bool isFocused { get; private set; }

        public string text
        {
            get => m_Text;
            set => Set(value, true);
        }

        public void SetTextWithoutNotify(string value) => Set(value, false);

        private void Set(string value, bool notify)
        {
            value ??= "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (textComponent != null) textComponent.text = value;
            if (notify) onValueChanged.Invoke(value);
        }

        /// <summary>
        /// Focuses the field even when it is not interactable or has no text component, unlike
        /// Unity, which refuses in those cases.
        /// </summary>
        public void ActivateInputField() => isFocused = true;

        // Leaving the field ends the edit, as in Unity.
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();

        /// <summary>
        /// Fires onSubmit and ends the edit in this stub, unlike Unity, where submit only focuses a
        /// field that is not yet focused.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();

        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        public bool wholeNumbers { get; set; }

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public float normalizedValue
        {
            get => maxValue == minValue ? 0 : (m_Value - minValue) / (maxValue - minValue);
            set => this.value = minValue + (maxValue - minValue) * value;
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
            if (wholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, ICanvasElement, ILayoutGroup
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 m_NormalizedPosition;

        public RectTransform content { get; set; }

        public RectTransform viewport { get; set; }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        // Setting the position tells the listeners, as scrolling does in Unity.
        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set
            {
                if (m_NormalizedPosition == value) return;
                m_NormalizedPosition = value;
                onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => m_NormalizedPosition.x;
            set => normalizedPosition = new Vector2(value, m_NormalizedPosition.y);
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value);
        }

        public void StopMovement() { }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            public OptionData() { }

            public OptionData(string text) { this.text = text; }

            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

            public string text { get; set; }

            public Sprite image { get; set; }
        }

        private int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public Text captionText { get; set; }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool notify)
        {
            int v = options.Count == 0 ? 0 : Mathf.Clamp(input, 0, options.Count - 1);
            if (m_Value == v) return;
            m_Value = v;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(v);
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Value < options.Count ? options[m_Value].text : "";
        }

        public void AddOptions(List<string> optionList)
        {
            foreach (string s in optionList) options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void AddOptions(List<OptionData> optionList)
        {
            options.AddRange(optionList);
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Empty in this stub, so no option list ever opens, unlike Unity, which shows the list on
        /// click or submit.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
        public virtual void OnSubmit(BaseEventData eventData) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        public ScaleMode uiScaleMode { get; set; }

        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);

        public float matchWidthOrHeight { get; set; }

        public float scaleFactor { get; set; } = 1f;
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        public RectOffset padding { get; set; } = new RectOffset();

        public TextAnchor childAlignment { get; set; }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize { get; set; } = new Vector2(100, 100);

        public Vector2 spacing { get; set; }

        public Constraint constraint { get; set; }

        public int constraintCount { get; set; } = 2;
    }
}

// Stand-in for the Unity engine's UI: Selectable, ColorBlock, Button, Toggle, ToggleGroup, Slider, Scrollbar and InputField (state and events; nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f), pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f
                };
            }
        }
    }

    // Tracks pointer and selection state and tints its target graphic's renderer by the colour block of that state.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        static readonly List<Selectable> s_selectables = new List<Selectable>();

        [SerializeField] bool m_serializedInteractable = true;
        [SerializeField] Transition m_serializedTransition = Transition.ColorTint;
        [SerializeField] ColorBlock m_serializedColors = ColorBlock.defaultColorBlock;
        [SerializeField] Graphic m_serializedTargetGraphic;
        bool m_pointerInside, m_pointerDown, m_selected;

        public bool interactable
        {
            get { return m_serializedInteractable; }
            set
            {
                if (m_serializedInteractable == value) return;
                m_serializedInteractable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
                ApplyState(false);
            }
        }
        public Transition transition { get { return m_serializedTransition; } set { m_serializedTransition = value; ApplyState(true); } }
        public ColorBlock colors { get { return m_serializedColors; } set { m_serializedColors = value; ApplyState(true); } }
        public Graphic targetGraphic { get { return m_serializedTargetGraphic; } set { m_serializedTargetGraphic = value; ApplyState(true); } }
        public Image image { get { return m_serializedTargetGraphic as Image; } set { targetGraphic = value; } }

        protected bool IsPressed() { return IsActive() && IsInteractable() && m_pointerInside && m_pointerDown; }
        protected bool IsHighlighted() { return IsActive() && IsInteractable() && m_pointerInside && !m_pointerDown; }

        // Interactable unless switched off here or by a non-interactable CanvasGroup above (up to one that ignores its parents).
        public virtual bool IsInteractable()
        {
            if (!m_serializedInteractable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        protected override void Awake() { if (m_serializedTargetGraphic == null) m_serializedTargetGraphic = GetComponent<Graphic>(); }
        protected override void OnEnable() { if (!s_selectables.Contains(this)) s_selectables.Add(this); ApplyState(true); }
        protected override void OnDisable() { s_selectables.Remove(this); m_pointerInside = m_pointerDown = m_selected = false; ApplyState(true); }

        void ApplyState(bool instant)
        {
            // Only ColorTint acts in this stub, so SpriteSwap and Animation change nothing, while
            // Unity's Selectable swaps the target image's sprite or sets the animator trigger for
            // the state.
            if (m_serializedTransition != Transition.ColorTint || m_serializedTargetGraphic == null || !isActiveAndEnabled) return;
            ColorBlock cb = m_serializedColors;
            Color c = !IsInteractable() ? cb.disabledColor : IsPressed() ? cb.pressedColor : IsHighlighted() ? cb.highlightedColor : m_selected ? cb.selectedColor : cb.normalColor;
            m_serializedTargetGraphic.CrossFadeColor(c * cb.colorMultiplier, instant ? 0f : cb.fadeDuration, true, true);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            EventSystem es = EventSystem.current;
            if (IsInteractable() && es != null) es.SetSelectedGameObject(gameObject, eventData);
            m_pointerDown = true;
            ApplyState(false);
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_pointerDown = false;
            ApplyState(false);
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { m_pointerInside = true; ApplyState(false); }
        public virtual void OnPointerExit(PointerEventData eventData) { m_pointerInside = false; ApplyState(false); }
        public virtual void OnSelect(BaseEventData eventData) { m_selected = true; ApplyState(false); }
        public virtual void OnDeselect(BaseEventData eventData) { m_selected = false; ApplyState(false); }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        // The nearest interactable selectable lying below this one (world space), preferring ones straight below.
        public Selectable FindSelectableOnDown() { return FindSelectable(transform.rotation * Vector3.down); }

        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            // Distances run from this selectable's centre and every interactable one counts, while
            // Unity's FindSelectable starts from the point on this rect's edge in that direction
            // and skips selectables whose navigation mode is None.
            Vector3 from = WorldCenter(this);
            Selectable best = null;
            float bestCost = float.PositiveInfinity;
            foreach (Selectable s in s_selectables)
            {
                if (s == this || s == null || !s.IsInteractable() || !s.isActiveAndEnabled) continue;
                Vector3 to = WorldCenter(s) - from;
                float along = Vector3.Dot(dir, to);
                if (along <= 0f) continue;
                float cost = to.sqrMagnitude / along; // distance, stretched for candidates off to the side
                if (cost < bestCost) { bestCost = cost; best = s; }
            }
            return best;
        }

        static Vector3 WorldCenter(Selectable s)
        {
            RectTransform rt = s.transform as RectTransform;
            if (rt == null) return s.transform.position;
            Rect r = rt.rect;
            return rt.TransformPoint(new Vector3(r.center.x, r.center.y, 0f));
        }
    }

    // onClick.Invoke() always runs the listeners; only a pointer click or submit checks that the button is active and interactable.
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_serializedOnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_serializedOnClick; } set { m_serializedOnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_serializedOnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_serializedIsOn;
        [SerializeField] ToggleGroup m_serializedGroup;
        [SerializeField] ToggleEvent m_serializedOnValueChanged = new ToggleEvent();
        [SerializeField] Graphic m_serializedGraphic;

        public Graphic graphic { get { return m_serializedGraphic; } set { m_serializedGraphic = value; ShowState(true); } }

        public ToggleEvent onValueChanged { get { return m_serializedOnValueChanged; } set { m_serializedOnValueChanged = value; } }

        public ToggleGroup group
        {
            get { return m_serializedGroup; }
            set
            {
                if (m_serializedGroup != null) m_serializedGroup.UnregisterToggle(this);
                m_serializedGroup = value;
                if (value != null && IsActive()) value.RegisterToggle(this);
                if (value != null && m_serializedIsOn && IsActive()) value.NotifyToggleOn(this);
            }
        }

        public bool isOn { get { return m_serializedIsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        // A change raises onValueChanged with the new state; in a group that must keep one toggle on, the last one on stays on.
        // A toggle whose OnEnable has not run yet (set by a parent's OnEnable) is not in its group yet and leaves it alone.
        void Set(bool value, bool notify)
        {
            if (m_serializedIsOn == value) return;
            ToggleGroup g = m_serializedGroup != null && m_serializedGroup.isActiveAndEnabled && IsActive() && m_serializedGroup.Holds(this) ? m_serializedGroup : null;
            if (!value && g != null && !g.allowSwitchOff && !g.ActiveToggles().Any(t => t != this)) return;
            m_serializedIsOn = value;
            ShowState(false);
            if (value && g != null) g.NotifyToggleOn(this, notify);
            if (notify) m_serializedOnValueChanged.Invoke(m_serializedIsOn);
        }

        void ShowState(bool instant)
        {
            if (m_serializedGraphic != null) m_serializedGraphic.CrossFadeAlpha(m_serializedIsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_serializedGroup != null) m_serializedGroup.RegisterToggle(this);
            ShowState(true);
        }
        protected override void OnDisable()
        {
            if (m_serializedGroup != null) m_serializedGroup.UnregisterToggle(this);
            base.OnDisable();
        }

        void Flip()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Flip();
        }
        public virtual void OnSubmit(BaseEventData eventData) { Flip(); }
    }

    [DisallowMultipleComponent]
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_serializedAllowSwitchOff;
        readonly List<Toggle> m_toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_serializedAllowSwitchOff; } set { m_serializedAllowSwitchOff = value; } }

        public void RegisterToggle(Toggle toggle) { if (!m_toggles.Contains(toggle)) m_toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { m_toggles.Remove(toggle); }
        internal bool Holds(Toggle toggle) { return m_toggles.Contains(toggle); }

        // Turns every other toggle of the group off.
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (!m_toggles.Contains(toggle)) throw new ArgumentException("Toggle " + toggle + " is not part of ToggleGroup " + this);
            foreach (Toggle t in m_toggles.ToArray())
            {
                if (t == toggle || !t.isOn) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public IEnumerable<Toggle> ActiveToggles() { return m_toggles.Where(t => t.isOn).ToArray(); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_serializedFillRect;
        [SerializeField] Direction m_serializedDirection = Direction.LeftToRight;
        [SerializeField] float m_serializedMinValue;
        [SerializeField] float m_serializedMaxValue = 1f;
        [SerializeField] bool m_serializedWholeNumbers;
        [SerializeField] float m_serializedValue;
        [SerializeField] SliderEvent m_serializedOnValueChanged = new SliderEvent();

        public RectTransform fillRect { get { return m_serializedFillRect; } set { m_serializedFillRect = value; ShowValue(); } }
        public Direction direction { get { return m_serializedDirection; } set { m_serializedDirection = value; ShowValue(); } }
        public float minValue { get { return m_serializedMinValue; } set { if (m_serializedMinValue == value) return; m_serializedMinValue = value; Set(m_serializedValue, true); } }
        public float maxValue { get { return m_serializedMaxValue; } set { if (m_serializedMaxValue == value) return; m_serializedMaxValue = value; Set(m_serializedValue, true); } }
        public bool wholeNumbers { get { return m_serializedWholeNumbers; } set { if (m_serializedWholeNumbers == value) return; m_serializedWholeNumbers = value; Set(m_serializedValue, true); } }
        public SliderEvent onValueChanged { get { return m_serializedOnValueChanged; } set { m_serializedOnValueChanged = value; } }

        public virtual float value
        {
            get { return m_serializedWholeNumbers ? Mathf.Round(m_serializedValue) : m_serializedValue; }
            set { Set(value, true); }
        }
        public float normalizedValue
        {
            get { return Mathf.Approximately(m_serializedMinValue, m_serializedMaxValue) ? 0f : Mathf.InverseLerp(m_serializedMinValue, m_serializedMaxValue, value); }
            set { this.value = Mathf.Lerp(m_serializedMinValue, m_serializedMaxValue, value); }
        }
        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        // The value is clamped into [minValue, maxValue] (rounded when wholeNumbers); a change raises onValueChanged.
        protected virtual void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_serializedMinValue, m_serializedMaxValue), Mathf.Max(m_serializedMinValue, m_serializedMaxValue));
            if (m_serializedWholeNumbers) v = Mathf.Round(v);
            if (m_serializedValue == v) return;
            m_serializedValue = v;
            ShowValue();
            if (notify) m_serializedOnValueChanged.Invoke(v);
        }

        int Axis { get { return m_serializedDirection == Direction.LeftToRight || m_serializedDirection == Direction.RightToLeft ? 0 : 1; } }
        bool Reversed { get { return m_serializedDirection == Direction.RightToLeft || m_serializedDirection == Direction.TopToBottom; } }

        // The fill spans the anchors from the start edge to the value; the handle's anchors sit at the value.
        void ShowValue()
        {
            float n = normalizedValue;
            int a = Axis;
            if (m_serializedFillRect != null)
            {
                Vector2 min = m_serializedFillRect.anchorMin, max = m_serializedFillRect.anchorMax;
                if (Reversed) { min[a] = 1f - n; max[a] = 1f; } else { min[a] = 0f; max[a] = n; }
                m_serializedFillRect.anchorMin = min; m_serializedFillRect.anchorMax = max;
            }
        }

        protected override void OnEnable() { base.OnEnable(); Set(m_serializedValue, false); ShowValue(); }

        /// <summary>
        /// A click without movement leaves the value alone here, since only OnDrag sets it, while
        /// Unity's Slider also moves the value to the pointer on a pointer down away from the
        /// handle.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }

        // The pointer position is taken in the slider's own rect (screen and canvas coincide for an overlay canvas).
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            Vector3 local = rt.InverseTransformPoint(new Vector3(eventData.position.x, eventData.position.y, 0f));
            Rect r = rt.rect;
            float size = Axis == 0 ? r.width : r.height;
            if (size <= 0f) return;
            float t = Mathf.Clamp01(((Axis == 0 ? local.x : local.y) - (Axis == 0 ? r.xMin : r.yMin)) / size);
            normalizedValue = Reversed ? 1f - t : t;
        }
    }

    /// <summary>
    /// Takes no drags or track clicks in this stub, so only code changes the value, while Unity's
    /// Scrollbar is dragged by its handle and pages toward a click in its track.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_serializedValue;
        [SerializeField] float m_serializedSize = 0.2f;
        [SerializeField] int m_serializedNumberOfSteps;
        [SerializeField] ScrollEvent m_serializedOnValueChanged = new ScrollEvent();

        public float size { get { return m_serializedSize; } set { m_serializedSize = Mathf.Clamp01(value); } }
        public int numberOfSteps { get { return m_serializedNumberOfSteps; } set { m_serializedNumberOfSteps = value; Set(m_serializedValue, true); } }
        public ScrollEvent onValueChanged { get { return m_serializedOnValueChanged; } set { m_serializedOnValueChanged = value; } }

        // 0..1, snapped to numberOfSteps when that is above 1.
        public float value
        {
            get
            {
                float v = m_serializedValue;
                if (m_serializedNumberOfSteps > 1) v = Mathf.Round(v * (m_serializedNumberOfSteps - 1)) / (m_serializedNumberOfSteps - 1);
                return v;
            }
            set { Set(value, true); }
        }
        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        void Set(float input, bool notify)
        {
            float before = value;
            m_serializedValue = Mathf.Clamp01(input);
            if (before == value) return;
            if (notify) m_serializedOnValueChanged.Invoke(value);
        }
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] Graphic m_serializedPlaceholder;
        [SerializeField] int m_serializedCharacterLimit;
        [SerializeField] string m_serializedText = "";
        [SerializeField] SubmitEvent m_serializedOnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_serializedOnValueChanged = new OnChangeEvent();
        bool m_focused;

        public Graphic placeholder { get { return m_serializedPlaceholder; } set { m_serializedPlaceholder = value; ShowText(); } }
        public bool isFocused { get { return m_focused; } }
        public SubmitEvent onEndEdit { get { return m_serializedOnEndEdit; } set { m_serializedOnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_serializedOnValueChanged; } set { m_serializedOnValueChanged = value; } }

        // A positive limit cuts the current text to that many characters.
        public int characterLimit
        {
            get { return m_serializedCharacterLimit; }
            set { m_serializedCharacterLimit = Math.Max(0, value); Set(m_serializedText, true); }
        }

        public string text { get { return m_serializedText; } set { Set(value, true); } }

        void Set(string input, bool notify)
        {
            string v = input ?? "";
            if (m_serializedCharacterLimit > 0 && v.Length > m_serializedCharacterLimit) v = v.Substring(0, m_serializedCharacterLimit);
            if (v == m_serializedText) return;
            m_serializedText = v;
            ShowText();
            if (notify) m_serializedOnValueChanged.Invoke(v);
        }

        void ShowText()
        {
            if (m_serializedPlaceholder != null) m_serializedPlaceholder.enabled = m_serializedText.Length == 0;
        }

        /// <summary>
        /// Focuses at once here, while Unity's InputField only marks itself to be activated on its
        /// next LateUpdate and does nothing without a text component and font, so isFocused turns
        /// true a frame later there.
        /// </summary>
        public void ActivateInputField() { if (IsActive() && IsInteractable()) m_focused = true; }

        // Leaving the field raises onEndEdit with the text.
        public void DeactivateInputField()
        {
            if (!m_focused) return;
            m_focused = false;
            m_serializedOnEndEdit.Invoke(m_serializedText);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }
        /// <summary>
        /// A submit while focused ends editing here, while Unity's InputField only schedules
        /// activation on submit when unfocused and ends editing from its own key handling.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (m_focused) DeactivateInputField(); else ActivateInputField();
        }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        protected override void OnEnable() { base.OnEnable(); ShowText(); }
        protected override void OnDisable() { m_focused = false; base.OnDisable(); }
    }
}

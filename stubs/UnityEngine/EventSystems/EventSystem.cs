// Stand-in for the Unity engine: UnityEngine.EventSystems (UIBehaviour, EventSystem, event data, handler interfaces, ExecuteEvents, EventTrigger).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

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

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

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
        internal EventSystem eventSystem { get { return m_EventSystem; } }
        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        GameObject m_pointerEnter;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { pointerId = -1; }

        // What the pointer is over; the event system answers IsPointerOverGameObject from it.
        public GameObject pointerEnter
        {
            get { return m_pointerEnter; }
            set { m_pointerEnter = value; if (eventSystem != null) eventSystem.SetHovered(pointerId, value); }
        }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public InputButton button { get; set; }
    }

    /// <summary>
    /// This stub has no per-frame update and no input module. Unity's EventSystem drives its input
    /// module every frame, and here events reach handlers only through calls to ExecuteEvents or
    /// the setters.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();
        [SerializeField] GameObject m_serializedFirstSelected;
        GameObject m_selected;
        bool m_selecting;
        readonly Dictionary<int, GameObject> m_hovered = new Dictionary<int, GameObject>();

        // The first enabled event system; setting it moves that one to the front.
        public static EventSystem current
        {
            get { return s_systems.Count > 0 ? s_systems[0] : null; }
            set { if (value == null) return; s_systems.Remove(value); s_systems.Insert(0, value); }
        }

        public GameObject firstSelectedGameObject { get { return m_serializedFirstSelected; } set { m_serializedFirstSelected = value; } }
        public GameObject currentSelectedGameObject { get { return m_selected; } }
        public bool alreadySelecting { get { return m_selecting; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
            if (selected == m_selected) return;
            m_selecting = true;
            try
            {
                GameObject previous = m_selected;
                // The selection changes before OnDeselect runs, so deselect handlers here already
                // see the new currentSelectedGameObject. Unity deselects the previous object first
                // and only then stores the new selection.
                m_selected = selected;
                if (previous != null) ExecuteEvents.Execute(previous, pointer, ExecuteEvents.deselectHandler);
                if (selected != null) ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_selecting = false; }
        }

        // The mouse is pointer -1; touches use their finger id.
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId)
        {
            return m_hovered.TryGetValue(pointerId, out GameObject go) && go != null && go.activeInHierarchy;
        }
        internal void SetHovered(int pointerId, GameObject go)
        {
            if (go == null) m_hovered.Remove(pointerId); else m_hovered[pointerId] = go;
        }

        protected override void OnEnable() { if (!s_systems.Contains(this)) s_systems.Add(this); }
        protected override void OnDisable() { s_systems.Remove(this); }
    }

    /// <summary>
    /// Unity's BaseRaycaster declares an abstract Raycast and an eventCamera that subclasses must
    /// provide. This one declares neither.
    /// </summary>
    public abstract class BaseRaycaster : UIBehaviour { }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (!(data is T t)) throw new ArgumentException("Invalid type: " + data?.GetType() + " passed to event expecting " + typeof(T));
            return t;
        }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        // Sends the event to every active and enabled component of the target that handles it; true if any did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            if (eventData is PointerEventData ped)
            {
                // This is a side effect of the stub only. Unity's Execute never sets pointerEnter,
                // because the input module keeps that field.
                if (ReferenceEquals(functor, pointerEnterHandler)) ped.pointerEnter = target;
                else if (ReferenceEquals(functor, pointerExitHandler) && ped.pointerEnter == target) ped.pointerEnter = null;
            }
            var handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
            foreach (T h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
    }

    // Each incoming event runs the callbacks of the entries registered for its type, in list order.
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler, ISelectHandler, IDeselectHandler, ISubmitHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_serializedDelegates;

        public List<Entry> triggers
        {
            get { return m_serializedDelegates ?? (m_serializedDelegates = new List<Entry>()); }
            set { m_serializedDelegates = value; }
        }

        /// <summary>
        /// Drop, UpdateSelected, Move and Cancel entries never run here, because this EventTrigger
        /// does not implement those handler interfaces. Unity's EventTrigger dispatches all
        /// seventeen event types.
        /// </summary>
        void Run(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in triggers.ToArray())
                if (e != null && e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Run(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Run(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Run(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Run(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Run(EventTriggerType.PointerClick, eventData); }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { Run(EventTriggerType.InitializePotentialDrag, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Run(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Run(EventTriggerType.Drag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Run(EventTriggerType.EndDrag, eventData); }
        public virtual void OnScroll(PointerEventData eventData) { Run(EventTriggerType.Scroll, eventData); }
        public virtual void OnSelect(BaseEventData eventData) { Run(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Run(EventTriggerType.Deselect, eventData); }
        public virtual void OnSubmit(BaseEventData eventData) { Run(EventTriggerType.Submit, eventData); }
    }
}

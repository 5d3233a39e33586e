// Stand-in for the Unity engine's UI: layout components, ScrollRect, Mask and the Shadow/Outline effects (settings are kept; nothing is laid out or drawn).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_serializedMinHeight = -1f;

        public virtual float minHeight { get { return m_serializedMinHeight; } set { m_serializedMinHeight = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_serializedSpacing;

        public float spacing { get { return m_serializedSpacing; } set { m_serializedSpacing = value; } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] Vector2 m_serializedCellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_serializedSpacing = Vector2.zero;

        public Vector2 cellSize { get { return m_serializedCellSize; } set { m_serializedCellSize = value; } }
        public Vector2 spacing { get { return m_serializedSpacing; } set { m_serializedSpacing = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour { }


    // Scroll positions are worked out from the content and viewport rects (no rotation or scale between them assumed).
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_serializedContent;
        [SerializeField] RectTransform m_serializedViewport;
        [SerializeField] bool m_serializedHorizontal = true, m_serializedVertical = true;
        [SerializeField] bool m_serializedInertia = true;
        [SerializeField] float m_serializedScrollSensitivity = 1f;
        [SerializeField] Scrollbar m_serializedVerticalScrollbar;
        [SerializeField] ScrollRectEvent m_serializedOnValueChanged = new ScrollRectEvent();
        Vector2 m_dragStartPointer, m_dragStartContent;
        Vector2 m_lastNormalized = new Vector2(float.NaN, float.NaN);
        bool m_dragging;

        public RectTransform content { get { return m_serializedContent; } set { m_serializedContent = value; } }
        public RectTransform viewport { get { return m_serializedViewport; } set { m_serializedViewport = value; } }
        public bool horizontal { get { return m_serializedHorizontal; } set { m_serializedHorizontal = value; } }
        public bool vertical { get { return m_serializedVertical; } set { m_serializedVertical = value; } }
        public bool inertia { get { return m_serializedInertia; } set { m_serializedInertia = value; } }
        public Scrollbar verticalScrollbar { get { return m_serializedVerticalScrollbar; } set { Hook(m_serializedVerticalScrollbar, value, OnVerticalBar); m_serializedVerticalScrollbar = value; } }
        public ScrollRectEvent onValueChanged { get { return m_serializedOnValueChanged; } set { m_serializedOnValueChanged = value; } }
        public Vector2 velocity { get; set; }

        RectTransform View { get { return m_serializedViewport != null ? m_serializedViewport : (RectTransform)transform; } }

        // The content rect expressed in the view's local space.
        Rect ContentInView()
        {
            RectTransform c = m_serializedContent, v = View;
            Rect r = c.rect;
            Vector3 lo = v.InverseTransformPoint(c.TransformPoint(new Vector3(r.xMin, r.yMin, 0f)));
            Vector3 hi = v.InverseTransformPoint(c.TransformPoint(new Vector3(r.xMax, r.yMax, 0f)));
            return Rect.MinMaxRect(Mathf.Min(lo.x, hi.x), Mathf.Min(lo.y, hi.y), Mathf.Max(lo.x, hi.x), Mathf.Max(lo.y, hi.y));
        }

        // 0 shows the content's left/bottom edge, 1 its right/top edge; content no bigger than the view reads as 0.
        float GetNormalized(int axis)
        {
            if (m_serializedContent == null) return 0f;
            Rect view = View.rect, cont = ContentInView();
            float extra = cont.size[axis] - view.size[axis];
            if (extra <= 0f) return view.min[axis] > cont.min[axis] ? 1f : 0f;
            return (view.min[axis] - cont.min[axis]) / extra;
        }

        void SetNormalized(float value, int axis)
        {
            if (m_serializedContent == null) return;
            Rect view = View.rect, cont = ContentInView();
            float extra = cont.size[axis] - view.size[axis];
            float wantedMin = view.min[axis] - value * extra;
            float shift = wantedMin - cont.min[axis];
            if (Mathf.Abs(shift) < 1e-4f) return;
            Vector3 p = m_serializedContent.localPosition;
            p[axis] += shift;
            m_serializedContent.localPosition = p;
            Refresh();
        }

        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }


        void Hook(Scrollbar old, Scrollbar bar, UnityAction<float> handler)
        {
            if (old != null) old.onValueChanged.RemoveListener(handler);
            if (bar != null && isActiveAndEnabled) bar.onValueChanged.AddListener(handler);
        }
        void OnVerticalBar(float v) { SetNormalized(v, 1); }

        // Keeps the scrollbars in step with the content and raises onValueChanged when the position moved.
        void Refresh()
        {
            if (m_serializedContent == null) return;
            Rect view = View.rect, cont = ContentInView();
            Vector2 n = normalizedPosition;
            if (m_serializedVerticalScrollbar != null)
            {
                m_serializedVerticalScrollbar.size = cont.height > 0f ? Mathf.Clamp01(view.height / cont.height) : 1f;
                m_serializedVerticalScrollbar.SetValueWithoutNotify(n.y);
            }
            if (n != m_lastNormalized) { m_lastNormalized = n; m_serializedOnValueChanged.Invoke(n); }
        }

        protected override void OnEnable()
        {
            if (m_serializedVerticalScrollbar != null) m_serializedVerticalScrollbar.onValueChanged.AddListener(OnVerticalBar);
        }
        protected override void OnDisable()
        {
            if (m_serializedVerticalScrollbar != null) m_serializedVerticalScrollbar.onValueChanged.RemoveListener(OnVerticalBar);
            m_dragging = false;
            velocity = Vector2.zero;
        }
        /// <summary>
        /// Only refreshes here, so velocity and inertia never move the content, while Unity's
        /// ScrollRect keeps the content gliding after a drag and pulls it back inside its movement
        /// bounds.
        /// </summary>
        protected virtual void LateUpdate() { Refresh(); }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_serializedContent == null) return;
            m_dragging = true;
            m_dragStartPointer = eventData.position;
            m_dragStartContent = m_serializedContent.anchoredPosition;
        }
        // The content follows the pointer along the enabled axes.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_serializedContent == null) return;
            // The raw screen-space pointer delta goes straight onto anchoredPosition, with no
            // bounds or elasticity, while Unity's ScrollRect maps the pointer into the view's
            // local space through the event camera and holds the content in by its movement type.
            Vector2 d = eventData.position - m_dragStartPointer;
            Vector2 p = m_dragStartContent + new Vector2(m_serializedHorizontal ? d.x : 0f, m_serializedVertical ? d.y : 0f);
            m_serializedContent.anchoredPosition = p;
            Refresh();
        }
        public virtual void OnEndDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) m_dragging = false; }
        public virtual void OnScroll(PointerEventData eventData)
        {
            if (!IsActive() || m_serializedContent == null) return;
            // Both axes move against scrollDelta here and a disabled axis just drops its share,
            // while Unity's ScrollRect flips only the y delta, lets a one-axis rect take the
            // larger delta of the other axis, and keeps the content within its movement bounds.
            Vector2 d = eventData.scrollDelta * m_serializedScrollSensitivity;
            if (!m_serializedHorizontal) d.x = 0f;
            if (!m_serializedVertical) d.y = 0f;
            m_serializedContent.anchoredPosition += new Vector2(-d.x, -d.y);
            Refresh();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour { }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_serializedEffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_serializedEffectDistance = new Vector2(1f, -1f);

        public Color effectColor { get { return m_serializedEffectColor; } set { m_serializedEffectColor = value; } }
    }

    public class Outline : Shadow { }
}

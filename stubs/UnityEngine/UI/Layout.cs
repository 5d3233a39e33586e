// Stand-in for the Unity engine's UI: layout components, ScrollRect, Mask and the Shadow/Outline effects (settings are kept; nothing is laid out or drawn).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_serializedIgnoreLayout;
        [SerializeField] float m_serializedMinWidth = -1f, m_serializedMinHeight = -1f;
        [SerializeField] float m_serializedPreferredWidth = -1f, m_serializedPreferredHeight = -1f;
        [SerializeField] float m_serializedFlexibleWidth = -1f, m_serializedFlexibleHeight = -1f;

        public virtual bool ignoreLayout { get { return m_serializedIgnoreLayout; } set { m_serializedIgnoreLayout = value; } }
        public virtual float minWidth { get { return m_serializedMinWidth; } set { m_serializedMinWidth = value; } }
        public virtual float minHeight { get { return m_serializedMinHeight; } set { m_serializedMinHeight = value; } }
        public virtual float preferredWidth { get { return m_serializedPreferredWidth; } set { m_serializedPreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_serializedPreferredHeight; } set { m_serializedPreferredHeight = value; } }
        public virtual float flexibleWidth { get { return m_serializedFlexibleWidth; } set { m_serializedFlexibleWidth = value; } }
        public virtual float flexibleHeight { get { return m_serializedFlexibleHeight; } set { m_serializedFlexibleHeight = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_serializedSpacing;
        [SerializeField] bool m_serializedChildForceExpandWidth = true, m_serializedChildForceExpandHeight = true;

        public float spacing { get { return m_serializedSpacing; } set { m_serializedSpacing = value; } }
        public bool childForceExpandWidth { get { return m_serializedChildForceExpandWidth; } set { m_serializedChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_serializedChildForceExpandHeight; } set { m_serializedChildForceExpandHeight = value; } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] Vector2 m_serializedCellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_serializedSpacing = Vector2.zero;
        [SerializeField] Constraint m_serializedConstraint = Constraint.Flexible;
        [SerializeField] int m_serializedConstraintCount = 2;

        public Vector2 cellSize { get { return m_serializedCellSize; } set { m_serializedCellSize = value; } }
        public Vector2 spacing { get { return m_serializedSpacing; } set { m_serializedSpacing = value; } }
        public Constraint constraint { get { return m_serializedConstraint; } set { m_serializedConstraint = value; } }
        public int constraintCount { get { return m_serializedConstraintCount; } set { m_serializedConstraintCount = Mathf.Max(1, value); } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        [SerializeField] FitMode m_serializedHorizontalFit = FitMode.Unconstrained;
        [SerializeField] FitMode m_serializedVerticalFit = FitMode.Unconstrained;
        public FitMode horizontalFit { get { return m_serializedHorizontalFit; } set { m_serializedHorizontalFit = value; } }
        public FitMode verticalFit { get { return m_serializedVerticalFit; } set { m_serializedVerticalFit = value; } }
    }

    // No layout pass runs here, so a rebuild request has nothing to do.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    // Scroll positions are worked out from the content and viewport rects (no rotation or scale between them assumed).
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_serializedContent;
        [SerializeField] RectTransform m_serializedViewport;
        [SerializeField] bool m_serializedHorizontal = true, m_serializedVertical = true;
        [SerializeField] MovementType m_serializedMovementType = MovementType.Elastic;
        [SerializeField] float m_serializedElasticity = 0.1f;
        [SerializeField] bool m_serializedInertia = true;
        [SerializeField] float m_serializedDecelerationRate = 0.135f;
        [SerializeField] float m_serializedScrollSensitivity = 1f;
        [SerializeField] Scrollbar m_serializedHorizontalScrollbar, m_serializedVerticalScrollbar;
        [SerializeField] ScrollRectEvent m_serializedOnValueChanged = new ScrollRectEvent();
        Vector2 m_dragStartPointer, m_dragStartContent;
        Vector2 m_lastNormalized = new Vector2(float.NaN, float.NaN);
        bool m_dragging;

        public RectTransform content { get { return m_serializedContent; } set { m_serializedContent = value; } }
        public RectTransform viewport { get { return m_serializedViewport; } set { m_serializedViewport = value; } }
        public bool horizontal { get { return m_serializedHorizontal; } set { m_serializedHorizontal = value; } }
        public bool vertical { get { return m_serializedVertical; } set { m_serializedVertical = value; } }
        public MovementType movementType { get { return m_serializedMovementType; } set { m_serializedMovementType = value; } }
        public float elasticity { get { return m_serializedElasticity; } set { m_serializedElasticity = value; } }
        public bool inertia { get { return m_serializedInertia; } set { m_serializedInertia = value; } }
        public float decelerationRate { get { return m_serializedDecelerationRate; } set { m_serializedDecelerationRate = value; } }
        public float scrollSensitivity { get { return m_serializedScrollSensitivity; } set { m_serializedScrollSensitivity = value; } }
        public Scrollbar horizontalScrollbar { get { return m_serializedHorizontalScrollbar; } set { Hook(m_serializedHorizontalScrollbar, value, OnHorizontalBar); m_serializedHorizontalScrollbar = value; } }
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

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        public virtual void StopMovement() { velocity = Vector2.zero; }

        void Hook(Scrollbar old, Scrollbar bar, UnityAction<float> handler)
        {
            if (old != null) old.onValueChanged.RemoveListener(handler);
            if (bar != null && isActiveAndEnabled) bar.onValueChanged.AddListener(handler);
        }
        void OnHorizontalBar(float v) { SetNormalized(v, 0); }
        void OnVerticalBar(float v) { SetNormalized(v, 1); }

        // Keeps the scrollbars in step with the content and raises onValueChanged when the position moved.
        void Refresh()
        {
            if (m_serializedContent == null) return;
            Rect view = View.rect, cont = ContentInView();
            Vector2 n = normalizedPosition;
            if (m_serializedHorizontalScrollbar != null)
            {
                m_serializedHorizontalScrollbar.size = cont.width > 0f ? Mathf.Clamp01(view.width / cont.width) : 1f;
                m_serializedHorizontalScrollbar.SetValueWithoutNotify(n.x);
            }
            if (m_serializedVerticalScrollbar != null)
            {
                m_serializedVerticalScrollbar.size = cont.height > 0f ? Mathf.Clamp01(view.height / cont.height) : 1f;
                m_serializedVerticalScrollbar.SetValueWithoutNotify(n.y);
            }
            if (n != m_lastNormalized) { m_lastNormalized = n; m_serializedOnValueChanged.Invoke(n); }
        }

        protected override void OnEnable()
        {
            if (m_serializedHorizontalScrollbar != null) m_serializedHorizontalScrollbar.onValueChanged.AddListener(OnHorizontalBar);
            if (m_serializedVerticalScrollbar != null) m_serializedVerticalScrollbar.onValueChanged.AddListener(OnVerticalBar);
        }
        protected override void OnDisable()
        {
            if (m_serializedHorizontalScrollbar != null) m_serializedHorizontalScrollbar.onValueChanged.RemoveListener(OnHorizontalBar);
            if (m_serializedVerticalScrollbar != null) m_serializedVerticalScrollbar.onValueChanged.RemoveListener(OnVerticalBar);
            m_dragging = false;
            velocity = Vector2.zero;
        }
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
            Vector2 d = eventData.position - m_dragStartPointer;
            Vector2 p = m_dragStartContent + new Vector2(m_serializedHorizontal ? d.x : 0f, m_serializedVertical ? d.y : 0f);
            m_serializedContent.anchoredPosition = p;
            Refresh();
        }
        public virtual void OnEndDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) m_dragging = false; }
        public virtual void OnScroll(PointerEventData eventData)
        {
            if (!IsActive() || m_serializedContent == null) return;
            Vector2 d = eventData.scrollDelta * m_serializedScrollSensitivity;
            if (!m_serializedHorizontal) d.x = 0f;
            if (!m_serializedVertical) d.y = 0f;
            m_serializedContent.anchoredPosition += new Vector2(-d.x, -d.y);
            Refresh();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_serializedShowMaskGraphic = true;
        public bool showMaskGraphic { get { return m_serializedShowMaskGraphic; } set { m_serializedShowMaskGraphic = value; } }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_serializedEffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_serializedEffectDistance = new Vector2(1f, -1f);

        public Color effectColor { get { return m_serializedEffectColor; } set { m_serializedEffectColor = value; } }
        public Vector2 effectDistance { get { return m_serializedEffectDistance; } set { m_serializedEffectDistance = value; } }
    }

    public class Outline : Shadow { }
}

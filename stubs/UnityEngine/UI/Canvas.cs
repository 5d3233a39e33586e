// Stand-in for the Unity engine's UI: UnityEngine.Canvas and CanvasGroup, CanvasScaler and GraphicRaycaster (settings are kept; nothing is drawn or hit-tested).
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_serializedRenderMode;
        [SerializeField] Camera m_serializedCamera;
        [SerializeField] bool m_serializedOverrideSorting;
        [SerializeField] int m_serializedSortingOrder;
        [SerializeField] int m_serializedSortingLayerID;
        [SerializeField] float m_serializedPlaneDistance = 100f;
        [SerializeField] float m_serializedScaleFactor = 1f;
        [SerializeField] float m_serializedReferencePixelsPerUnit = 100f;
        [SerializeField] bool m_serializedPixelPerfect;

        public RenderMode renderMode { get { return m_serializedRenderMode; } set { m_serializedRenderMode = value; } }
        public Camera worldCamera { get { return m_serializedCamera; } set { m_serializedCamera = value; } }
        public bool overrideSorting { get { return m_serializedOverrideSorting; } set { m_serializedOverrideSorting = value; } }
        public int sortingOrder { get { return m_serializedSortingOrder; } set { m_serializedSortingOrder = value; } }
        public int sortingLayerID { get { return m_serializedSortingLayerID; } set { m_serializedSortingLayerID = value; } }
        public float planeDistance { get { return m_serializedPlaneDistance; } set { m_serializedPlaneDistance = value; } }
        public float scaleFactor { get { return m_serializedScaleFactor; } set { m_serializedScaleFactor = value; } }
        public float referencePixelsPerUnit { get { return m_serializedReferencePixelsPerUnit; } set { m_serializedReferencePixelsPerUnit = value; } }
        public bool pixelPerfect { get { return m_serializedPixelPerfect; } set { m_serializedPixelPerfect = value; } }

        // A canvas is a root unless another canvas sits above it.
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent) { Canvas c = t.GetComponent<Canvas>(); if (c != null) root = c; }
                return root;
            }
        }

        public static void ForceUpdateCanvases() { }
    }

    // Alpha, interactable and blocksRaycasts apply to the whole subtree; Selectable reads interactable from its groups.
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_serializedAlpha = 1f;
        [SerializeField] bool m_serializedInteractable = true;
        [SerializeField] bool m_serializedBlocksRaycasts = true;
        [SerializeField] bool m_serializedIgnoreParentGroups;
        public float alpha { get { return m_serializedAlpha; } set { m_serializedAlpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_serializedInteractable; } set { m_serializedInteractable = value; } }
        public bool blocksRaycasts { get { return m_serializedBlocksRaycasts; } set { m_serializedBlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_serializedIgnoreParentGroups; } set { m_serializedIgnoreParentGroups = value; } }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] ScaleMode m_serializedScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] Vector2 m_serializedReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] ScreenMatchMode m_serializedScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] float m_serializedMatchWidthOrHeight;
        [SerializeField] float m_serializedScaleFactor = 1f;
        [SerializeField] float m_serializedReferencePixelsPerUnit = 100f;

        public ScaleMode uiScaleMode { get { return m_serializedScaleMode; } set { m_serializedScaleMode = value; } }
        public Vector2 referenceResolution { get { return m_serializedReferenceResolution; } set { m_serializedReferenceResolution = value; } }
        public ScreenMatchMode screenMatchMode { get { return m_serializedScreenMatchMode; } set { m_serializedScreenMatchMode = value; } }
        public float matchWidthOrHeight { get { return m_serializedMatchWidthOrHeight; } set { m_serializedMatchWidthOrHeight = value; } }
        public float scaleFactor { get { return m_serializedScaleFactor; } set { m_serializedScaleFactor = Mathf.Max(0.01f, value); } }
        public float referencePixelsPerUnit { get { return m_serializedReferencePixelsPerUnit; } set { m_serializedReferencePixelsPerUnit = value; } }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }
        [SerializeField] bool m_serializedIgnoreReversedGraphics = true;
        [SerializeField] BlockingObjects m_serializedBlockingObjects = BlockingObjects.None;
        public bool ignoreReversedGraphics { get { return m_serializedIgnoreReversedGraphics; } set { m_serializedIgnoreReversedGraphics = value; } }
        public BlockingObjects blockingObjects { get { return m_serializedBlockingObjects; } set { m_serializedBlockingObjects = value; } }
    }
}

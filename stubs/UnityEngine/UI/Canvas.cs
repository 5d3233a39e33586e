// Stand-in for the Unity engine's UI: UnityEngine.Canvas and CanvasGroup, CanvasScaler and GraphicRaycaster (settings are kept; nothing is drawn or hit-tested).
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] bool m_serializedOverrideSorting;
        [SerializeField] int m_serializedSortingOrder;
        [SerializeField] int m_serializedSortingLayerID;
        [SerializeField] float m_serializedReferencePixelsPerUnit = 100f;

        public bool overrideSorting { get { return m_serializedOverrideSorting; } set { m_serializedOverrideSorting = value; } }
        public int sortingOrder { get { return m_serializedSortingOrder; } set { m_serializedSortingOrder = value; } }
        public int sortingLayerID { get { return m_serializedSortingLayerID; } set { m_serializedSortingLayerID = value; } }
        public float referencePixelsPerUnit { get { return m_serializedReferencePixelsPerUnit; } set { m_serializedReferencePixelsPerUnit = value; } }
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
        [SerializeField] Vector2 m_serializedReferenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution { get { return m_serializedReferenceResolution; } set { m_serializedReferenceResolution = value; } }
    }

    /// <summary>
    /// Adds nothing to BaseRaycaster in this stub, while Unity's GraphicRaycaster hit-tests the
    /// graphics of its canvas under the pointer.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster { }
}

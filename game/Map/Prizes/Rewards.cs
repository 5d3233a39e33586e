using System.Collections;
using UnityEngine;

namespace Map.Prizes
{
    /// <summary>A quest puzzle piece flying to the HUD puzzle button; the quest keeps the piece count itself.</summary>
    public class PuzzleReward : Base
    {
        protected override Transform DefaultTarget { get { return map != null && map.m_HUD != null && map.m_HUD.m_PuzzleButton != null ? map.m_HUD.m_PuzzleButton.transform : null; } }
    }

    /// <summary>A collection scroll; the collection item itself is revealed by the scene that drops it.</summary>
    public class CollectionReward : Base
    {
        public string CollectionItemId { get; set; }

        public override Hashtable ToHashtable()
        {
            Hashtable t = base.ToHashtable();
            t["collectionItemId"] = CollectionItemId;
            return t;
        }

        public override void FromHashtable(Hashtable t)
        {
            base.FromHashtable(t);
            CollectionItemId = t["collectionItemId"] as string;
        }
    }

    /// <summary>A quest star flying from a citizen's popup to the stars counter.</summary>
    public class Star : Base { }

    /// <summary>A reward icon in a chest or daily-bonus window, flying to its HUD target.</summary>
    public class ChestReward : Base { }

    /// <summary>A reward icon of the match-3 result window.</summary>
    public class M3Reward : Base
    {
        public float m_CustomArc = 1f;

        /// <summary>Starts from startPosition under root; custom settings fly along an arc.</summary>
        public void SetTarget(RectTransform target, RectTransform effectRoot, Vector3 startPosition, Transform root, bool useCustomSettings)
        {
            if (root != null) transform.SetParent(root, true);
            transform.position = startPosition;
            m_FlightArc = useCustomSettings ? m_CustomArc : 0f;
            SetTarget(target, effectRoot);
        }
    }
}

using System;
using Quests;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
    /// <summary>
    /// A collected item on the collections window's pages: shows its count and can be highlighted
    /// when a part of the selected composite item points at it.
    /// </summary>
    public class CollectionSingleItem : MonoBehaviour
    {
        [SerializeField] private Text m_Count;

        public CollectionItemDescription Description { get; private set; }

        public void Init(CollectionItemDescription description)
        {
            Description = description;
            if (m_Count != null) m_Count.text = description.Count.ToString();
        }

        /// <summary>Pulses the item until the window stops it (Tween.Stop on the item).</summary>
        public Action Highlight
        {
            get { return () => Tween.Scale(this, 0.4f).From(Vector3.one).To(Vector3.one * 1.2f).PingPong.Start(); }
        }
    }

    /// <summary>One part of the selected composite item, listed under it.</summary>
    public class CollectionCompositeItemPart : MonoBehaviour
    {
        [SerializeField] private Text m_Count;

        public CollectionItemDescription Description { get; private set; }

        public void Init(CollectionItemDescription description)
        {
            Description = description;
            if (m_Count != null) m_Count.text = description.Count.ToString();
        }
    }

    /// <summary>A composite item in the collections window's carousel.</summary>
    public class CollectionCompositeItem : MonoBehaviour
    {
        [SerializeField] private Text m_Count;

        public CollectionCompositeItemDescription Descr { get; private set; }

        public void Init(CollectionCompositeItemDescription description)
        {
            Descr = description;
            if (m_Count != null) m_Count.text = description.Count.ToString();
        }
    }
}

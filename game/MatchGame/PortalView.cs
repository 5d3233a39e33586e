/*
 * Holds the data and the scene hook for a board portal. PortalModel copies the entry and exit
 * coordinates and the two flags from a PortalDescription. Its PortalDescription property builds a
 * fresh description from the coordinates only, so m_IsEntry and m_IsExit keep their default values
 * in that copy. PortalView carries a root object and a model.
 */
using System;
using static MatchGame.GameObjectsFactory;

using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class PortalModel
    {
        public int EntryColumn { get; private set; }
        public int EntryRow { get; private set; }
        public int ExitColumn { get; private set; }
        public int ExitRow { get; private set; }
        public bool m_IsEntry;
        public bool m_IsExit;
        public PortalModel(PortalDescription portalDescription)
        {
            EntryRow = portalDescription.m_EntryRow;
            EntryColumn = portalDescription.m_EntryColumn;
            ExitRow = portalDescription.m_ExitRow;
            ExitColumn = portalDescription.m_ExitColumn;
            m_IsEntry = portalDescription.m_IsEntry;
            m_IsExit = portalDescription.m_IsExit;
        }

        public PortalDescription PortalDescription
        {
            get
            {
                return new PortalDescription()
                {
                    m_EntryColumn = EntryColumn,
                    m_EntryRow = EntryRow,
                    m_ExitColumn = ExitColumn,
                    m_ExitRow = ExitRow,
                };
            }
        }

    }

    public class PortalView : MonoBehaviour
    {
        public GameObject m_gameObjectRoot;

        /// <summary>
        /// NonSerialized keeps the model out of Unity's saved data, so it has to be assigned in
        /// code.
        /// </summary>
        [NonSerialized] public PortalModel m_PortalModel;

        public virtual void Init()
        {
        }
    }
}

/*
 * Keeps two serialized lists of meeting-path cells, chosen by MeetingNavCellType. GetPath returns
 * the stored list itself, so a caller who edits it changes the grid; NonPath gets a new empty
 * list. The coherence flags are properties, which Unity does not serialize.
 */
namespace Map
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class MapObjectMeetingNavigationGrid : MonoBehaviour
    {
        [HideInInspector]
        public List<MeetingNavCell> m_FirstMeetingPath = new List<MeetingNavCell>();
        [HideInInspector]
        public List<MeetingNavCell> m_SecondMeetingPath = new List<MeetingNavCell>();

        public List<MeetingNavCell> GetPath(MeetingNavCellType pathType)
        {
            List<MeetingNavCell> list = new List<MeetingNavCell>();
            if (pathType == MeetingNavCellType.Path1)
            {
                list = m_FirstMeetingPath;
            }
            else if (pathType == MeetingNavCellType.Path2)
            {
                list = m_SecondMeetingPath;
            }
            return list;
        }

        public void SetPath(MeetingNavCellType pathType, List<MeetingNavCell> navCellsList)
        {
            if (pathType == MeetingNavCellType.Path1)
            {
                // Copying before Clear keeps SetPath working when navCellsList is the stored list
                // itself; clearing first would empty the source. A NonPath type changes nothing.
                List<MeetingNavCell> cells = new List<MeetingNavCell>(navCellsList);
                this.m_FirstMeetingPath.Clear();
                m_FirstMeetingPath.AddRange(cells);
            }
            else if (pathType == MeetingNavCellType.Path2)
            {
                List<MeetingNavCell> cells = new List<MeetingNavCell>(navCellsList);
                this.m_SecondMeetingPath.Clear();
                m_SecondMeetingPath.AddRange(cells);
            }
        }

        public bool IsFirstPathCoherent { get; set; }
        public bool IsSecondPathCoherent { get; set; }

        [Serializable]
        public struct MeetingNavCell
        {
            [SerializeField]
            public int Row;
            [SerializeField]
            public int Column;
            [SerializeField, HideInInspector]
            public MapObjectMeetingNavigationGrid.MeetingNavCellType Type;
        }

        [Serializable]
        public enum MeetingNavCellType
        {
            NonPath,
            Path1,
            Path2
        }
    }
}

/*
 * Holds the data for one quest: its identifiers, enable and reward flags, ordered level list,
 * start and finish dialogs, camera settings and the grid cell of its awarded piece. Levels are
 * added through AddNew or rebuilt by SetHashtable, ordered with Sort, and read through IsDone,
 * DoneLevelsCount, GetLevel and GetListIds. ToHashtable and SetHashtable convert the quest to and
 * from a Hashtable with short string keys, and hand the nested reward, icon, camera and dialog
 * objects their own sub-tables. Copy gives each copy its own level list but shares those nested
 * objects, so loading into one quest's nested objects also changes every copy that shares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Map;
using UnityEngine;

namespace Quests
{
    /// <summary>
    /// One quest within a puzzle: its levels, dialogs, reward, camera settings, and the grid cell
    /// of the piece it awards.
    /// </summary>
    public class PuzzleQuest
    {
        /// <summary>
        /// Key into the level list's owner: written as "id" and read back as a plain string cast,
        /// so a missing key leaves it null.
        /// </summary>
        private string                      m_id;
        private string                      m_titleId;
        private string                      m_infoId;
        private QuestState                  m_state;
        /// <summary>
        /// The dialog, camera, reward and icon objects are created here and never replaced by
        /// SetHashtable, which only fills them in place.
        /// </summary>
        private DialogDescription           m_startDialog        = new DialogDescription();
        private DialogDescription           m_finishDialog       = new DialogDescription();
        private CitizenName                 m_initCharacter;
        private string                      m_InitBuilding;
        private bool                        m_IsCameraFollowingCharacter = false;
        private float                       m_CameraFollowingTime = 0;
        private MapPanZoom.MapPanZoomDescription m_DialogStartCameraPosition = new MapPanZoom.MapPanZoomDescription();
        private List<QuestLevel>            m_levels             = new List<QuestLevel>();
        private PuzzleQuestRewardDescription m_reward            = new PuzzleQuestRewardDescription();
        private PuzzleQuestCustomIconDescription m_CustomIcon    = new PuzzleQuestCustomIconDescription();
        /// <summary>
        /// Defaults to true, so a fresh quest already makes HasReward return true.
        /// </summary>
        private bool                        m_isRewardPuzzlePiece = true;
        private bool                        m_isEnable           = true;
        private bool                        m_isForceStartM3Game = false;

        /// <summary>
        /// Grid cell of the awarded piece; row, column, right and top travel together as the single
        /// packed "rc" value.
        /// </summary>
        public int row;
        public int column;
        /// <summary>
        /// Right and top are one-bit flags stored in the lowest bit of each packed half of "rc".
        /// </summary>
        public bool right;
        public bool top;

        /// <summary>
        /// Vector2 is a struct, so Copy duplicates these positions by value and SetHashtable can
        /// assign x and y on the fields directly.
        /// </summary>
        public Vector2 CameraPosition = Vector2.zero; 
        public bool IsCameraFollowingBuilding; 
        public Vector2 ScrollPosition = Vector2.zero;
        /// <summary>
        /// Not written by ToHashtable nor read by SetHashtable, so it keeps its default of 2 after
        /// a load.
        /// </summary>
        public float Time = 2;

        public string ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string TitleID
        {
            get { return m_titleId; }
            set { m_titleId = value; }
        }

        public string InfoID
        {
            get { return m_infoId; }
            set { m_infoId = value; }
        }

        public QuestState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public CitizenName InitCharacter
        {
            get { return m_initCharacter; }
            set { m_initCharacter = value; }
        }

        public string InitBuilding
        {
            get { return m_InitBuilding; }
            set { m_InitBuilding = value; }
        }
        
        public bool IsCameraFollowingCharacter
        {
            get { return m_IsCameraFollowingCharacter; }
            set { m_IsCameraFollowingCharacter = value; }
        }
        
        public float CameraFollowingTime
        {
            get { return m_CameraFollowingTime; }
            set { m_CameraFollowingTime = value; }
        }

        public MapPanZoom.MapPanZoomDescription StartDialogCameraPosition
        {
            get { return m_DialogStartCameraPosition; }
            set { m_DialogStartCameraPosition = value; }
        }

        public DialogDescription StartDialog
        {
            get { return m_startDialog; }
            set { m_startDialog = value; }
        }

        public DialogDescription FinishDialog
        {
            get { return m_finishDialog; }
            set { m_finishDialog = value; }
        }

        /// <summary>
        /// The setter replaces the whole list; the previous list object is no longer touched by
        /// this quest.
        /// </summary>
        public List<QuestLevel> Levels
        {
            get { return m_levels; }
            set { m_levels = value; }
        }

        public PuzzleQuestRewardDescription Reward
        {
            get { return m_reward; }
            set { m_reward = value; }
        }

        public PuzzleQuestCustomIconDescription CustomIcon
        {
            get { return m_CustomIcon; }
            set { m_CustomIcon = value; }
        }

        public bool RewardPuzzlePiece
        {
            get { return m_isRewardPuzzlePiece; }
            set { m_isRewardPuzzlePiece = value; }
        }

        public bool IsForceStartM3
        {
            get { return m_isForceStartM3Game; }
            set { m_isForceStartM3Game = value; }
        }
        
        public bool Enable
        {
            get { return m_isEnable; }
            set { m_isEnable = value; }
        }

        /// <summary>
        /// An empty quest is also reported as done by IsDone, so callers that need real progress
        /// check this first.
        /// </summary>
        public bool IsEmpty
        {
            get { return m_levels.Count == 0; }
        }

        /// <summary>
        /// A quest with no levels counts as done.
        /// </summary>
        public bool IsDone
        {
            get
            {
                if (m_levels.Count > 0)
                {
                    // Stops at the first unfinished level; with three levels where the second is
                    // not done, it returns false without checking the third.
                    foreach (var l in m_levels)
                    {
                        if (!l.IsDone)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Counts every finished level without stopping early; it equals Levels.Count exactly when
        /// IsDone is true and the list is not empty.
        /// </summary>
        public int DoneLevelsCount
        {
            get
            {
                int doneCount = 0;
                foreach (var level in m_levels)
                {
                    if (level.IsDone)
                        doneCount++;
                }
                return doneCount;
            }
        }

        /// <summary>
        /// Always true while the quest awards a puzzle piece, whatever the other reward fields
        /// hold.
        /// </summary>
        public bool HasReward()
        {
            return !string.IsNullOrEmpty(m_reward.BuildingInfo.Id) || !string.IsNullOrEmpty(m_reward.CollectionItemId) || m_reward.Location > 0 ||
                   (m_reward.IsCleanTerritory && m_reward.CleanTerritoryPositions.Count > 0) || m_isRewardPuzzlePiece;
        }
        
        /// <summary>
        /// List.Find returns the first level whose ID matches exactly, or null when none does; IDs
        /// are compared as strings, so "7" does not match "0007".
        /// </summary>
        public QuestLevel GetLevel(string id)
        {
            return m_levels.Find((QuestLevel l) => l.ID == id);
        }

        /// <summary>
        /// Pads to four digits for 1 through 999; for example 7 gives "0007" and 42 gives "0042".
        /// Zero, negatives and 1000 or more are used unpadded.
        /// </summary>
        public QuestLevel AddNew(int id)
        {
            // The level is appended whether or not a level with the same padded ID already exists,
            // and the list order is left to Sort.
            string n;
            if ((id > 9 && id < 100))
            {
                n = $"00{id}";
            }
            else if (id < 10 && id > 0)
            {
                n = $"000{id}";
            }
            else if (id > 99 && id < 1000)
            {
                n = $"0{id}";
            }
            else
            {
                n = id.ToString();
            }
            var result = new QuestLevel
            {
                ID = n
            };
            
            m_levels.Add(result);
            return result;
        }

        /// <summary>
        /// Returns a new list each call, so changing it does not affect the quest's levels.
        /// </summary>
        public List<string> GetListIds()
        {
            if (m_levels == null || m_levels.Count == 0)
            {
                return new List<string>();
            }
            return m_levels.Select(s => s.ID).ToList();
        }
        
        /// <summary>
        /// Levels whose ID does not parse sort as 0, without any error.
        /// </summary>
        public void Sort()
        {
            // Lists of zero or one level are left alone, since there is nothing to order.
            if (m_levels != null && m_levels.Count > 1)
            {
                m_levels.Sort(delegate(QuestLevel x, QuestLevel y)
                              {
                                  int xInt;
                                  // TryParse ignores the leading zeros that AddNew adds, so "0010"
                                  // sorts after "0009" as 10 after 9.
                                  int.TryParse(x.ID, out xInt);
                                  int yInt;
                                  int.TryParse(y.ID, out yInt);
                                  return xInt - yInt;
                              });
            }
        }
        
        /// <summary>
        /// Levels are deep-copied, but the reward, icon, camera description and both dialogs are
        /// shared by reference. State and Time are not copied.
        /// </summary>
        public PuzzleQuest Copy()
        {
            // Fields not set below keep the constructor defaults of a new quest.
            var copy = new PuzzleQuest();
            copy.m_id = m_id;
            copy.m_titleId = m_titleId;
            copy.m_infoId = m_infoId;
            copy.m_isEnable = m_isEnable;
            copy.m_isRewardPuzzlePiece = m_isRewardPuzzlePiece;
            copy.m_isForceStartM3Game = m_isForceStartM3Game;
            // Each level is copied through its own Copy, so finishing a level in the copy leaves
            // the original's level unchanged.
            copy.m_levels = new List<QuestLevel>();
            for (var i = 0; i < m_levels.Count; i++)
            {
                copy.m_levels.Add(m_levels[i].Copy());
            }
            copy.m_reward = m_reward;
            copy.m_CustomIcon = m_CustomIcon;
            copy.m_DialogStartCameraPosition = m_DialogStartCameraPosition;
            copy.m_startDialog = m_startDialog;
            copy.m_finishDialog = m_finishDialog;
            copy.m_initCharacter = m_initCharacter;
            copy.m_InitBuilding = m_InitBuilding;
            copy.m_IsCameraFollowingCharacter = m_IsCameraFollowingCharacter;
            copy.m_CameraFollowingTime = m_CameraFollowingTime;
            
            copy.row = row;
            copy.column = column;
            copy.right = right;
            copy.top = top;
            copy.CameraPosition = CameraPosition;
            copy.IsCameraFollowingBuilding = IsCameraFollowingBuilding;
            copy.ScrollPosition = ScrollPosition;
            
            return copy;
        }

        #region HashTable serialization
        public Hashtable ToHashtable()
        {
            // The 2 is only the starting capacity; the Hashtable grows as the entries below are
            // added.
            var h = new Hashtable(2);
            h["id"] = m_id;
            h["titleId"] = m_titleId;
            h["infoId"] = m_infoId;
            h["enable"] = m_isEnable;
            h["puzzlePiece"] = m_isRewardPuzzlePiece;
            h["forcem3"] = m_isForceStartM3Game;
            var levels = new ArrayList();
            for (var i = 0; i < m_levels.Count; i++)
            {
                // Levels are written in their current list order, so SetHashtable restores that
                // same order.
                levels.Add(m_levels[i].ToHashtable());
            }
            h["levels"] = levels;
            // Each nested object writes its own sub-table; SetHashtable gives those sub-tables
            // back to the same kinds of objects.
            h["reward"] = m_reward.ToHashtable();
            h["customIcon"] = m_CustomIcon.ToHashtable();
            h["startCamPos"] = m_DialogStartCameraPosition.ToHashtable();
            h["startDialog"] = m_startDialog.ToHashtable();
            h["finishDialog"] = m_finishDialog.ToHashtable();
            // Stored as its int value; SetHashtable parses the text of the value, so it reads back
            // an int or a numeric string alike.
            h["initChar"] = (int)m_initCharacter;
            h["initBuilding"] = m_InitBuilding;
            h["camfollowchar"] = m_IsCameraFollowingCharacter;
            h["camfollowtime"] = m_CameraFollowingTime;
            
            // Packs the cell into one int as (row*2+right)*1024 + (column*2+top). For example row
            // 1 with right set and column 2 with top unset gives 3*1024 + 4 = 3076. Column*2+top
            // must stay below 1024, so columns go up to 511.
            h["rc"] = (((row * 2 + (right ? 1 : 0)) * 1024) + (column * 2 + (top ? 1 : 0)));
            h["camposX"] = CameraPosition.x;
            h["camposY"] = CameraPosition.y;
            h["camfollowbuild"] = IsCameraFollowingBuilding;
            h["scrposX"] = ScrollPosition.x;
            h["scrposY"] = ScrollPosition.y;
            return h;
        }

        public void SetHashtable(Hashtable ht)
        {
            // A missing key reads back as null from the Hashtable, so these three fields become
            // null rather than keeping their old values.
            m_id = (string)ht["id"];
            m_titleId = (string)ht["titleId"];
            m_infoId = (string)ht["infoId"];
            // When "levels" is present the old list is cleared and rebuilt in stored order; when
            // absent the current levels are kept.
            if (ht["levels"] != null)
            {
                var puz = (ArrayList) ht["levels"];
                m_levels.Clear();
                for (var i = 0; i < puz.Count; i++)
                {
                    // Each entry must be a Hashtable, as ToHashtable writes, or the cast throws.
                    Hashtable h = (Hashtable) puz[i];
                    QuestLevel level = new QuestLevel();
                    level.SetHashtable(h);
                    m_levels.Add(level);
                }
            }

            if (ht["reward"] != null)
            {
                // Loads into the existing reward object, so a quest made by Copy that shares it
                // sees the new values too.
                m_reward.SetHashtable((Hashtable)ht["reward"]);
            }

            if (ht["customIcon"] != null)
            {
                m_CustomIcon.SetHashtable((Hashtable)ht["customIcon"]);
            }
            
            // Parsing the value's text accepts a stored bool as well as the strings "True" or
            // "false", in any letter case.
            if (ht["enable"] != null)
            {
                m_isEnable = bool.Parse(ht["enable"].ToString());
            }

            if (ht["puzzlePiece"] != null)
            {
                m_isRewardPuzzlePiece = bool.Parse(ht["puzzlePiece"].ToString());
            }

            // Get returns the default when the key is missing, so older data without camera or
            // dialog entries loads without error.
            var startCamHt = (Hashtable) ht.Get<Hashtable>("startCamPos", null);
            if (startCamHt != null)
            {
                m_DialogStartCameraPosition.FromHashtable(startCamHt);
            }

            var dialogHt = (Hashtable) ht.Get<Hashtable>("startDialog", null);
            if (dialogHt != null)
            {
                m_startDialog.FromHashtable(dialogHt);
            }

            var finishHt = (Hashtable) ht.Get<Hashtable>("finishDialog", null);
            if (finishHt != null)
            {
                m_finishDialog.FromHashtable(finishHt);
            }
            // Unlike the null checks above, this test uses ContainsKey, so only an absent key
            // keeps the current flag.
            if (ht.ContainsKey("forcem3"))
            {
                m_isForceStartM3Game = bool.Parse(ht["forcem3"].ToString());
            }
            if (ht["initChar"] != null)
            {
                // The stored number is cast straight to CitizenName without checking that it names
                // a defined member.
                m_initCharacter = (CitizenName) int.Parse(ht["initChar"].ToString());
            }

            if (ht["initBuilding"] != null)
            {
                m_InitBuilding = (string) ht["initBuilding"];
            }

            if (ht["camfollowchar"] != null)
            {
                m_IsCameraFollowingCharacter = bool.Parse(ht["camfollowchar"].ToString());
            }
            if (ht["camfollowtime"] != null)
            {
                m_CameraFollowingTime = float.Parse(ht["camfollowtime"].ToString());
            }

            // Reverses the packing done in ToHashtable. For example 3076 gives 3076 % 1024 = 4
            // (column 2, top false) and 3076 / 1024 = 3 (row 1, right true).
            if (ht.ContainsKey("rc"))
            {
                // Row first holds the whole packed value; the remainder and quotient split it
                // before each half is halved to drop its flag bit.
                row = int.Parse(ht["rc"].ToString());
                column = row % 1024;
                row /= 1024;
                right = row % 2 == 1;
                top = column % 2 == 1;
                // Halving after the flag is taken removes that bit; in the 3076 example, 3 becomes
                // row 1 and 4 becomes column 2.
                row /= 2;
                column /= 2;
            }

            // Each coordinate is read on its own, so data with only camposX keeps the current y
            // value.
            if (ht.ContainsKey("camposX"))
            {
                CameraPosition.x = float.Parse(ht["camposX"].ToString());
            }
            if (ht.ContainsKey("camposY"))
            {
                CameraPosition.y = float.Parse(ht["camposY"].ToString());   
            }
            
            if (ht.ContainsKey("camfollowbuild"))
            {
                IsCameraFollowingBuilding = bool.Parse(ht["camfollowbuild"].ToString());
            }

            // Only the scroll coordinates present in the table are replaced; missing ones keep
            // their current or default value of zero.
            if (ht.ContainsKey("scrposX"))
            {
                ScrollPosition.x = float.Parse(ht["scrposX"].ToString());   
            }
            if (ht.ContainsKey("scrposY"))
            {
                ScrollPosition.y = float.Parse(ht["scrposY"].ToString());   
            }
        }
        #endregion
    }
}

/*
 * Models a picture puzzle laid out as a grid of columns by rows whose cells are assigned to quests
 * flagged RewardPuzzlePiece, together with its goal text, scroll, cutscene, reward and dig
 * position. AddNew derives quest IDs from the puzzle ID, Sort orders quests by the number in those
 * IDs, and GetQuest(col, row) finds the quest owning a cell through a lazily built list.
 * ToHashtable and SetHashtable convert the puzzle to and from a Hashtable; setting IsChangedSize
 * makes the next ToHashtable randomly re-deal cells among eligible quests before writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quests
{
    public class Puzzle
    {
        private string                   m_id;
        private List<PuzzleQuest>        m_quests               = new List<PuzzleQuest>();
        /// <summary>
        /// Cache of quests that reward a piece, filled on the first GetQuest(col, row) call and not
        /// cleared afterwards.
        /// </summary>
        private List<PuzzleQuest>        m_questsWithPuzzleReward ;
        private string                   m_puzzleGoal           = string.Empty;
        private PuzzleScroll             m_scroll               = new PuzzleScroll();
        private string                   m_cutsceneId           = string.Empty;
        private PuzzleRewardDescription  m_reward               = new PuzzleRewardDescription();
        private int                      m_columns              = 5;
        private int                      m_rows                 = 2;
        private Vector2                  m_digPosition          = Vector2.zero;
        private bool                     m_isEnable             = true;
        private bool                     m_isForceStart         = false;
        /// <summary>
        /// When true, the next ToHashtable re-deals piece positions among eligible quests before
        /// writing.
        /// </summary>
        private bool                     m_isChangedSize        = false;

        public string ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public List<PuzzleQuest> Quests
        {
            get { return m_quests; }
            set { m_quests = value; }
        }

        public string Goal
        {
            get { return m_puzzleGoal; }
            set { m_puzzleGoal = value; }
        }

        public PuzzleScroll Scroll
        {
            get { return m_scroll; }
            set { m_scroll = value; }
        }

        public string CutsceneID
        {
            get { return m_cutsceneId; }
            set { m_cutsceneId = value; }
        }

        public PuzzleRewardDescription Reward
        {
            get { return m_reward; }
            set { m_reward = value; }
        }

        public int Columns
        {
            get { return m_columns; }
            set { m_columns = value; }
        }

        public int Rows
        {
            get { return m_rows; }
            set { m_rows = value; }
        }

        public Vector2 DigPosition
        {
            get { return m_digPosition; }
            set { m_digPosition = value; }
        }

        public bool ForceStart
        {
            get { return m_isForceStart; }
            set { m_isForceStart = value; }
        }

        public bool Enable
        {
            get { return m_isEnable; }
            set { m_isEnable = value; }
        }

        public bool IsChangedSize
        {
            get { return m_isChangedSize; }
            set { m_isChangedSize = value; }
        }

        public bool IsEmpty
        {
            get { return m_quests.Count == 0; }
        }

        public PuzzleQuest AddNew()
        {
            // Quest numbers are zero-padded to two digits: for puzzle p1 with 3 quests the new ID
            // is p1q03, with title p1q03title and info p1q03info; at 10 quests it becomes p1q10,
            // and past 99 the number just grows, as in p1q100.
            var id = m_quests.Count > 9 ? m_quests.Count.ToString() : $"0{m_quests.Count}";
            var result = new PuzzleQuest
                         {
                             ID = $"{this.ID}q{id}",
                             TitleID = $"{this.ID}q{id}title",
                             InfoID = $"{this.ID}q{id}info"
                         };

            m_quests.Add(result);
            return result;
        }

        public List<string> GetListIds()
        {
            var result = new List<string>();
            for (int i = 0; i < m_quests.Count; i++)
            {
                result.Add(m_quests[i].ID);
            }
            return result;
        }

        public PuzzleQuest GetQuest(string id)
        {
            // Compares IDs case-insensitively and returns null when none match.
            return m_quests.Find((PuzzleQuest f) => f.ID.ToLower() == id.ToLower());
        }

        public PuzzleQuest GetQuest(int col, int row)
        {
            // The cache reflects the quest list and RewardPuzzlePiece flags as they were at the
            // first call; quests added or re-flagged later are not seen here.
            if (m_questsWithPuzzleReward == null)
            {
                m_questsWithPuzzleReward = new List<PuzzleQuest>();

                for (int i = 0; i < m_quests.Count; i++)
                {
                    if (m_quests[i].RewardPuzzlePiece)
                    {
                        m_questsWithPuzzleReward.Add(m_quests[i]);
                    }
                }
            }

            // Returns the first cached quest on the given cell, or null if no piece quest sits
            // there.
            for (int i = 0; i < m_questsWithPuzzleReward.Count; i++)
            {
                var curQuest = m_questsWithPuzzleReward[i];
                if (curQuest.row == row && curQuest.column == col)
                {
                    return curQuest;
                }
            }

            return null;
        }

        public void Sort()
        {
            if (m_quests != null && m_quests.Count > 1)
            {
                // Orders by the number after the puzzle ID and q: for ID p1, p1q03 becomes 3 and
                // p1q12 becomes 12, so 3 sorts first. A suffix that fails to parse logs an error,
                // and the comparison still returns a number so the sort carries on.
                m_quests.Sort(delegate(PuzzleQuest x, PuzzleQuest y)
                              {
                                  var xID = x.ID;
                                  var yID = y.ID;
                                  var xTmp = xID.Replace((this.ID + "q"), "");
                                  var yTmp = yID.Replace((this.ID + "q"), "");
                                  int xInt = -1;
                                  int yInt = -1;
                                  if (!(int.TryParse(xTmp, out xInt) && int.TryParse(yTmp, out yInt)))
                                  {
                                      Debug.LogError("Error puzzle id, check form loc{num}");
                                  }
                                  return xInt - yInt;
                              });
            }
        }

        /// <summary>
        /// Quests are copied one by one, but scroll and reward objects are shared with the source,
        /// so changing the Reward's contents through either puzzle affects both. The piece cache is
        /// not copied and is rebuilt on demand.
        /// </summary>
        public Puzzle Copy()
        {
            var copy = new Puzzle();
            copy.m_id = m_id;
            copy.m_quests = new List<PuzzleQuest>();
            for (var i = 0; i < m_quests.Count; i++)
            {
                copy.m_quests.Add(m_quests[i].Copy());
            }

            copy.m_puzzleGoal = m_puzzleGoal;
            copy.m_scroll = m_scroll;
            copy.m_cutsceneId = m_cutsceneId;
            copy.m_reward = m_reward;
            copy.m_columns = m_columns;
            copy.m_rows = m_rows;
            copy.m_digPosition = m_digPosition;
            copy.m_isEnable = m_isEnable;
            copy.m_isForceStart = m_isForceStart;
            return copy;
        }

        #region HashTable serialization

        public Hashtable ToHashtable()
        {
            // Runs first so any pending size change has assigned rows and columns before the
            // quests are written.
            ProcessChangedSize();
            // 2 is only the initial capacity; the table grows to hold every key.
            var h = new Hashtable(2);
            h["id"] = m_id;
            h["enable"] = m_isEnable;
            h["forcestart"] = m_isForceStart;
            var puzzles = new ArrayList();
            for (var i = 0; i < m_quests.Count; i++)
            {
                puzzles.Add(m_quests[i].ToHashtable());
            }
            h["quests"] = puzzles;
            // The scroll is flattened into three string keys rather than a nested table.
            h["scrollPictureId"] = this.m_scroll.PictureID;
            h["scroll"] = this.m_scroll.Name;
            h["scrollDescr"] = this.m_scroll.Description;
            h["cutscene"] = m_cutsceneId;

            h["reward"] = m_reward.ToHashtable();

            h["cols"] = m_columns;
            h["rows"] = m_rows;
            // Dig coordinates are truncated to int, so 3.7 is written as 3.
            h["digPositionX"] = (int)m_digPosition.x;
            h["digPositionY"] = (int)m_digPosition.y;

            h["goal"] = m_puzzleGoal;
            return h;
        }

        public void SetHashtable(Hashtable ht)
        {
            // scrollPictureId, scroll, scrollDescr and cutscene must be present, since ToString on
            // a missing entry throws; the other keys are optional.
            this.m_id = (string)ht["id"];
            // Quests are replaced only when the key exists; otherwise the current list stays.
            if (ht["quests"] != null)
            {
                var puz = (ArrayList) ht["quests"];
                this.m_quests.Clear();
                for (var i = 0; i < puz.Count; i++)
                {
                    Hashtable h = (Hashtable) puz[i];
                    PuzzleQuest quest = new PuzzleQuest();
                    quest.SetHashtable(h);
                    this.m_quests.Add(quest);
                }
            }
            if (ht["enable"] != null)
            {
                m_isEnable = bool.Parse(ht["enable"].ToString());
            }
            if (ht["forcestart"] != null)
            {
                m_isForceStart = bool.Parse(ht["forcestart"].ToString());
            }

            // A fresh scroll is created, so a scroll shared with another puzzle through Copy is
            // left untouched.
            m_scroll = new PuzzleScroll();
            m_scroll.PictureID = ht["scrollPictureId"].ToString();
            m_scroll.Name = ht["scroll"].ToString();
            m_scroll.Description = ht["scrollDescr"].ToString();
            m_cutsceneId = ht["cutscene"].ToString();

            if (ht["reward"] != null)
            {
                // The reward is filled in place rather than replaced.
                m_reward.SetHashtable((Hashtable)ht["reward"]);
            }

            // cols and rows are read as a pair: once cols exists, rows must exist too.
            if (ht.ContainsKey("cols"))
            {
                m_columns = int.Parse(ht["cols"].ToString());
                m_rows = int.Parse(ht["rows"].ToString());
            }

            if (ht.ContainsKey("digPositionX"))
            {
                m_digPosition.x = int.Parse(ht["digPositionX"].ToString());
                m_digPosition.y = int.Parse(ht["digPositionY"].ToString());
            }

            if (ht.ContainsKey("goal"))
            {
                m_puzzleGoal = ht["goal"].ToString();
            }
        }
        #endregion

        private void ProcessChangedSize()
        {
            if (m_isChangedSize)
            {

                // Only enabled quests that reward a piece are dealt positions.
                List<PuzzleQuest> quests = new List<PuzzleQuest>(m_quests.FindAll(delegate (PuzzleQuest q)
                {
                    return q.Enable && q.RewardPuzzlePiece;
                }));

                List<int> pieces = new List<int>();
                // Piece indices run row by row: with 5 columns and 2 rows they are 0 to 9.
                for (int i = 0; i < m_rows; i++)
                {
                    for (int j = 0; j < m_columns; j++)
                    {
                        pieces.Add((i * m_columns) + j);
                    }
                }

                // Each piece needs exactly one quest; on a mismatch nothing is changed and the
                // return skips the flag reset, so the next ToHashtable tries again.
                if (pieces.Count != quests.Count)
                {
                    Debug.LogError("Wrong amount of pieces. Pieces: " + pieces.Count + " quests: " + quests.Count);
                    return;
                }

                while (quests.Count > 0)
                {
                    // Random.Range with ints excludes its upper bound, so ind is always a valid
                    // index into the shrinking list.
                    var ind = UnityEngine.Random.Range(0, pieces.Count);
                    var pieceInd = pieces[ind];
                    pieces.RemoveAt(ind);

                    ind = UnityEngine.Random.Range(0, quests.Count);
                    var curq = quests[ind];
                    quests.RemoveAt(ind);

                    // Converts an index to a cell: with 5 columns, piece 7 gives row 1, column 2.
                    curq.row = pieceInd / m_columns;
                    curq.column = pieceInd % m_columns;
                    // right and top are each set true or false with roughly even odds.
                    curq.right = UnityEngine.Random.value > 0.5f;
                    curq.top = UnityEngine.Random.value > 0.5f;
                        
                    // Puts the updated quest back into m_quests at the slot of the quest with the
                    // same ID.
                    int tmpInt = m_quests.FindIndex((q) => q.ID == curq.ID);
                    m_quests[tmpInt] = curq;
                }
            }

            m_isChangedSize = false;
        }
    }
}

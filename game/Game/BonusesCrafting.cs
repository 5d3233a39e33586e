/*
 * Runs a persisted FIFO queue of bonus crafts. Each entry is kept twice at the same index: as a
 * Craft object in craftings and as a Hashtable in craftingsData, which lives in prefs. Every
 * change must update both lists in the same order, or later index-based writes hit the wrong
 * entry. Update advances only the head entry, releasing one unit each time its craftTime plus any
 * paused time has passed and handing it to AddCount. PauseCraft and ResuseCarft stop and restart
 * that clock, and the Finish methods release units at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game {
    public class BonusesCrafting {
        /// <summary>
        /// In-memory view of one queue entry: count units of one bonus type, each taking craftTime,
        /// with the head's timing kept in startTime, startPause (0 when not paused) and pauseTime
        /// (paused time accumulated so far).
        /// </summary>
        public class Craft {
            public GameState gameState;
            public int bonusType;
            public int count;
            public bool started;
            public double startTime;
            public int craftTime;
            public double startPause;
            public double pauseTime;

            /// <summary>
            /// Time left for every unit of this entry. Example: craftTime 10, count 3, startTime
            /// 100, pauseTime 5, RealTime 112 gives 30 - (112 - 100 - 5) = 23. If instead it was
            /// paused at 108, the clock stops there and gives 27. The result never drops below 0.
            /// </summary>
            public float TotalTime {
                get {
                    float t = this.craftTime * this.count;
                    if (started) {
                        if(startPause == 0) t = Mathf.Max(t - (float)(gameState.RealTime - this.startTime - this.pauseTime), 0);
                        else t = Mathf.Max(t - (float) (this.startPause - this.startTime - this.pauseTime), 0);
                    }
                    return t;
                }
            }
            
            /// <summary>
            /// Same arithmetic as TotalTime, applied to the current unit only.
            /// </summary>
            public float CurentLeftTime {
                get {
                    float t = this.craftTime;
                    if (started) {
                        if(startPause == 0) t = Mathf.Max(t - (float)(gameState.RealTime - this.startTime - this.pauseTime), 0);
                        else t = Mathf.Max(t - (float) (this.startPause - this.startTime - this.pauseTime), 0);
                    }
                    return t;
                }
            }
        }

        private const int DEFAULD_QUEUE_SIZE = 2;

        public int instanceId;
        public Action<Craft> bonusCrafted;
        public List<Craft> craftings;
        protected string postfixName;
        protected GameState gameState;
        protected Prefs.Data prefs;
        protected ArrayList craftingsData;
        private bool pauseCraft;

        /// <summary>
        /// int.MinValue means the value has not been read yet; the getter then loads it once from
        /// prefs.
        /// </summary>
        private int _queueSize = int.MinValue;

        public BonusesCrafting(GameState gameState, Prefs.Data prefs, int instanceId, string postfix) {
            this.gameState = gameState;
            this.prefs = prefs;
            this.instanceId = instanceId;
            postfixName = postfix;
            // The key combines the instance id and the postfix, e.g.
            // "bonuses-craftings-0_passive", so queues with different ids or postfixes never share
            // data.
            this.craftingsData = prefs.Get<ArrayList>("bonuses-craftings-" + instanceId + postfixName, null);
            if (this.craftingsData == null) {
                this.craftingsData = new ArrayList();
                prefs.Set("bonuses-craftings-" + instanceId + postfixName, this.craftingsData);
            }

            // Non-table or empty entries are dropped. The loop walks backwards so each RemoveAt
            // leaves the indexes still to visit unchanged.
            for(int i = this.craftingsData.Count - 1; i >= 0; i--) {
                var cr = this.craftingsData[i] as Hashtable;
                if (cr == null)
                    this.craftingsData.RemoveAt(i);
                else if (cr.Get("count", 0) <= 0) {
                    this.craftingsData.RemoveAt(i);
                }
            }

            craftings = new List<Craft>(this.craftingsData.Count);
            foreach (Hashtable c in this.craftingsData) {
                craftings.Add(new Craft {
                    gameState = gameState,
                    bonusType = (int)c["bonustype"],
                    count = c.Get<int>("count", 0),
                    started = c.Get<bool>("started", false),
                    startTime = c.Get<double>("starttime", 0),
                    craftTime = c.Get<int>("crafttime"),
                    startPause = c.Get<double>("startPause", 0),
                    pauseTime = c.Get<double>("pauseTime", 0)
                });
            }
        }

        /// <summary>
        /// Maximum number of queue entries that CanCraft allows, 2 unless prefs hold another value.
        /// Setting it writes to prefs but does not mark them dirty.
        /// </summary>
        public int QueueSize {
            get {
                if(_queueSize == int.MinValue) {
                    _queueSize = prefs.Get<int>("bonuses-queue-size-" + instanceId + postfixName, DEFAULD_QUEUE_SIZE);
                }
                return _queueSize;
            }
            set {
                _queueSize = value;
                prefs.Set("bonuses-queue-size-" + instanceId + postfixName, value);
            }
        }

        /// <summary>
        /// True only when the head entry has been started by Update.
        /// </summary>
        public virtual bool IsCrafting() {
            return craftings.Count > 0 && craftings[0].started;
        }

        public virtual bool IsCrafting(int type) {
            return craftings.Exists(c => c.bonusType == type);
        }

        /// <summary>
        /// Appends a new, unstarted entry with count 1 to the end of both lists. No capacity check
        /// is made here.
        /// </summary>
        public virtual void Add(int bonusType, int craftTime) {
            Craft craft = null;
            if (craft != null) {
                var crData = this.craftingsData[this.craftings.IndexOf(craft)] as Hashtable;
                crData["count"] = ++craft.count;
            } else {
                craft = new Craft {
                    gameState = gameState,
                    bonusType = bonusType,
                    count = 1,
                    started = false,
                    startTime = 0,
                    craftTime = craftTime,
                    pauseTime = 0,
                    startPause = 0
                };
                craftings.Add(craft);
                this.craftingsData.Add(new Hashtable {
                    { "bonustype", craft.bonusType },
                    { "count", craft.count },
                    { "started", craft.started },
                    { "starttime", craft.startTime },
                    { "crafttime", craft.craftTime },
                    { "startPause", craft.startPause },
                    { "pauseTime", craft.pauseTime },
                });
            }
            prefs.dirty = true;
        }

        /// <summary>
        /// Takes one unit from the first entry of this type, removing the entry when it held only
        /// one. If that was the head, the next entry has startTime 0, so Update starts it at the
        /// current time.
        /// </summary>
        public virtual void Cancel(int bonusType) {
            Craft craft = craftings.Find(c => c.bonusType == bonusType);
            if (craft != null)
            {
                var idx = craftings.IndexOf(craft);
                if (craft.count > 1)
                {
                    var crData = this.craftingsData[idx] as Hashtable;
                    crData["count"] = --craft.count;
                }
                else
                {
                    this.craftingsData.RemoveAt(idx);
                    craftings.Remove(craft);
                }

                prefs.dirty = true;
            }
        }

        /// <summary>
        /// Each call advances at most one unit of the head entry, so one overdue unit is released
        /// per call.
        /// </summary>
        public virtual void Update() {
            if (craftings.Count == 0) return;
            var craft = craftings[0];
            // A pause stored in prefs makes Update stop here even after a reload, until
            // ResuseCarft clears it.
            if (craft.startPause != 0)
                pauseCraft = true;
            if (pauseCraft) return;
            if (!craft.started) {

                craft.started = true;
                // A nonzero startTime is kept, so an entry whose start was carried over from the
                // previous entry keeps that start.
                if (craft.startTime == 0) {
                    craft.startTime = gameState.RealTime;
                }
                var cr = craftingsData[0] as Hashtable;
                cr["started"] = craft.started;
                cr["starttime"] = craft.startTime;
                cr["startPause"] = craft.startPause;
                cr["pauseTime"] = craft.pauseTime;
                prefs.dirty = true;
            }
            // While the tutorial is active the head still starts, but no unit completes.
            if (Tutorial.IsTutorialActive())
                return;
            // With startTime 100, craftTime 10 and pauseTime 5, the unit completes once RealTime
            // reaches 115.
            if (craft.startTime + craft.craftTime + craft.pauseTime <= gameState.RealTime) {
                AddCount(craft.bonusType, 1);
                craft.count--;
                if (craft.count <= 0) {
                    craftings.RemoveAt(0);
                    this.craftingsData.RemoveAt(0);
                    // The next entry starts at the moment this one ended, so time that passed
                    // after completion counts toward it. That entry is still unstarted, so on the
                    // next call Update marks it started and writes this start to prefs.
                    if(craftings.Count > 0) craftings[0].startTime = craft.startTime + craft.craftTime + craft.pauseTime;
                }
                else {
                    // The next unit of this entry starts where the last one ended. Pause data is
                    // reset because it belonged to the finished unit.
                    craft.startTime = craft.startTime + craft.craftTime + craft.pauseTime;
                    craft.startPause = craft.pauseTime = 0;
                    var cr = craftingsData[0] as Hashtable;
                    cr["starttime"] = craft.startTime;
                    cr["count"] = craft.count;
                    cr["startPause"] = craft.startPause;
                    cr["pauseTime"] = craft.pauseTime;
                }
                prefs.dirty = true;
                // The listener gets the entry after its count was decremented; when the entry was
                // removed, its count is 0.
                if (bonusCrafted != null)
                    bonusCrafted(craft);
            }
        }

        public virtual void PauseCraft() {
            if (craftings.Count == 0) return;
            if (pauseCraft) return;
            var craft = craftings[0];
            // Re-pausing at the same RealTime leaves the stored data untouched.
            if (craft.startPause != gameState.RealTime)
            {
                craft.startPause = gameState.RealTime;
                var cr = craftingsData[0] as Hashtable;
                cr["startPause"] = craft.startPause;
                cr["pauseTime"] = craft.pauseTime;
                prefs.dirty = true;
            }
            
            pauseCraft = true;
        }

        /// <summary>
        /// Resumes the head: the length of the pause is added to pauseTime, which pushes completion
        /// back. Example: paused at 108 and resumed at 120 adds 12.
        /// </summary>
        public virtual void ResuseCarft() {
            if (craftings.Count == 0) return;
            var craft = craftings[0];
            if (craft.startPause != 0) craft.pauseTime += gameState.RealTime - craft.startPause;
            craft.startPause = 0;
            var cr = craftingsData[0] as Hashtable;
            cr["startPause"] = craft.startPause;
            cr["pauseTime"] = craft.pauseTime;
            prefs.dirty = true;
            
            pauseCraft = false;
        }

        /// <summary>
        /// Counts entries, not units: a new type is refused once nine or more entries exist, but a
        /// type already queued is never refused.
        /// </summary>
        public virtual bool IsMaxCrafting(int type) {
            if (craftings.Count >= 9 && !IsCrafting(type))
                return true;
            return false;
        }

        /// <summary>
        /// Compares the number of entries, not units, with QueueSize.
        /// </summary>
        public virtual bool CanCraft() {
            if (craftings.Count < QueueSize) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sums TotalTime over all entries and rounds the sum. Unstarted entries count their full
        /// craftTime times count.
        /// </summary>
        public virtual int GetCraftTotalTime() {
            double total = 0;
            craftings.ForEach(c => {
                total += c.TotalTime;
            });
            return Mathf.RoundToInt((float)total);
        }

        /// <summary>
        /// Releases every unit of the head at once. The queue must not be empty, or indexing
        /// craftings[0] throws.
        /// </summary>
        public virtual void FinishFirst() {
            AddCount(craftings[0].bonusType, craftings[0].count);
            craftings.RemoveAt(0);
            this.craftingsData.RemoveAt(0);
            prefs.dirty = true;
        }

        /// <summary>
        /// Credits every unit of every entry, started or not, then empties both lists.
        /// </summary>
        public virtual void FinishAll() {
            UnityEngine.Debug.Log("FinishAll");
            craftings.ForEach(c => {
                AddCount(c.bonusType, c.count);
            });
            this.craftingsData.Clear();
            craftings.Clear();
            prefs.dirty = true;
        }

        /// <summary>
        /// Does nothing here. Subclasses override it to credit finished units to their own store.
        /// </summary>
        public virtual void AddCount(int type, int count) {

        }
    }
}

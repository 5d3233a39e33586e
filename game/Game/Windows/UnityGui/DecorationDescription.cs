/*
 * Holds the store data for one decoration: sort order, id, localized name and description, cost,
 * and how many more copies the player may still place. Init copies these from a map object and its
 * cost. The static count method starts from either quest rewards, finisher rewards or the object's
 * own limit. It then adds prize amounts and subtracts copies already on the map.
 */
using I2.Loc;
using Map;
using Quests;
using System;
using UnityEngine;

namespace Game.Windows.UnityGui {

    //Decoration Description
    public class DecorationDescription {

        /// <summary>
        /// Marks an unlimited allowance. The count method returns it whenever the summed allowance
        /// is zero or less.
        /// </summary>
        public const int INFINITY = -1;

        private int m_sortId;

        private string m_id;

        private string m_name;

        private string m_descr;

        private Cost m_cost;

        private int m_count;

        /// <summary>
        /// Public so the store window can recompute a fresh description for the same object.
        /// </summary>
        public MapObject m_mapObject;

        public int SortId {
            get {
                return m_sortId;
            }
        }

        public string Id {
            get {
                return m_id;
            }
        }

        public string Name {
            get {
                return m_name;
            }
        }

        public string FullDescription {
            get {
                return m_descr;
            }
        }

        public Cost Cost {
            get {
                return m_cost;
            }
        }

        public int Count {
            get {
                return m_count;
            }
        }

        public void Init(MapObject mo, Cost cost) {
            m_mapObject = mo;
            m_sortId = cost.sortNumber;
            m_id = mo.identifier;
            m_name = mo.GetName();
            m_descr = LocalizationManager.GetTermTranslation(mo.DescriptionTerm);
            m_cost = cost;
            // Count is fixed when Init runs, so a later purchase is only reflected after Init runs
            // again.
            m_count = GetDecorationCountPossibleToBuild(mo, cost);
        }

        public static int GetDecorationCountPossibleToBuild(MapObject mo, Cost cost) {
            int countPossibleToBuild = 0;

            // With a required quest, the base is the quest reward's building count times how many
            // times the quest was completed. If the quest is missing from config, the finisher
            // reward count is used instead. Without a required quest, the object's maxCount is the
            // base.
            if (!String.IsNullOrEmpty(cost.requiredQuestId)) {
                GameQuestsManager qm = GameQuestsSingleton.Instance.QuestsManager;
                PuzzleQuest requiredQuest = qm.Config.GetQuestById(cost.requiredQuestId);

                if (requiredQuest != null) {
                    // For example, a reward of 2 and 3 completions give a base of 6.
                    countPossibleToBuild = requiredQuest.Reward.BuildingInfo.Count;
                    countPossibleToBuild *= qm.GetQuestCompleteTotalCount(cost.requiredQuestId);
                }
                else {
                    //if quest wasn't config
                    countPossibleToBuild = State.player.Finisher.GetRewardDecorCount(mo.identifier);
                }
            }
            else {
                countPossibleToBuild = mo.maxCount;
            }

            countPossibleToBuild += GameQuestsSingleton.Instance.PrestigeRanksManager.GetBuildingPrizeAmount(mo.identifier);
            countPossibleToBuild += GameQuestsSingleton.Instance.GameCollectionsManager.GetBuildingPrizeAmount(mo.identifier);

            //-1 You can have all available decorations
            if (countPossibleToBuild <= 0) {
                countPossibleToBuild = INFINITY;
            }
            else {
                // Placed copies of the base id and of each skin all use up the allowance. For
                // example, 6 allowed, 4 placed and 3 as skins gives -1.
                int count = Map.Map.Instance.MapObjectsController.GetBuildingCount(mo.identifier);
                countPossibleToBuild -= count;

                if (mo.hasSkins) {
                    foreach (string skin in mo.possibleSkins) {
                        count = Map.Map.Instance.MapObjectsController.GetBuildingCount(skin);
                        countPossibleToBuild -= count;

                    }
                }
                // The clamp turns that -1 into 0, meaning all are built. This keeps it distinct
                // from INFINITY.
                countPossibleToBuild = Math.Max(0, countPossibleToBuild);
            }

            return countPossibleToBuild;
        }
    }
}

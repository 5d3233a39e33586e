/*
 * Runs a timed resource prize for a building. A countdown for each building instance is loaded
 * from and saved to the "gardens" list in the map state, reduced by the half-second polling loop
 * and adjusted for time spent paused. When it reaches zero a garden informer appears. Clicking it
 * spawns a dust or coins prize, sends analytics and restarts the timer with the craft time for the
 * current level. Prize type and count are picked at random among the entries for the building
 * level each time the timer restarts.
 */
using Game;
using MatchGame;
using Quests;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Map.Buildings
{
    public class PrizeBuilding : Base
    {
        /// <summary>
        /// Inspector entry pairing a building level with a currency type and amount; several
        /// entries may share a level, and one of them is picked at random.
        /// </summary>
        [Serializable]
        public class DailyPrize
        {
            public int buildingLevel;
            public Currency.CurrencyType prizeType;
            public int prizeCount;
        }

        public DailyPrize[] dailyPrizes;
        /// <summary>
        /// Craft durations in seconds, indexed by level minus one, so level 1 uses element 0.
        /// </summary>
        public int[] m_ElementsCraftTimes;

        /// <summary>
        /// Countdown used for a first timer: when no saved record exists, or when work starts at
        /// level 1.
        /// </summary>
        public double m_InitialCraftDelay = 3d;

        public bool m_UseCustomBubblePosition;
        public Vector3 m_CustomBubblePosition = Vector3.zero;

        protected MapObjectHUD.ProgressBar progressHud;

        private double m_CraftStartTime;
        private double m_CraftEndTime;
        /// <summary>
        /// Seconds remaining, where zero or less means ready. It is kept apart from the stored end
        /// time and reduced by polling, pause handling and timer sync.
        /// </summary>
        private float m_TimeLeftCrafting;
        private Currency.CurrencyType m_CraftResourceType;
        private int m_CraftResourceCount;
        /// <summary>
        /// Unix timestamp of the last pause, or zero when not paused.
        /// </summary>
        private int _startPauseTime;

        public Currency.CurrencyType CraftResourceType => m_CraftResourceType;

        public string TimerText
        {
            get
            {
                // For example, 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as
                // "01:02:05"; under an hour the hour part is dropped, as in "02:05".
                int seconds = (int)m_TimeLeftCrafting;
                int hours = seconds / 60 / 60;
                int minutes = seconds / 60 % 60;
                int sec = seconds % 60;

                string hoursString = hours > 0 ? hours.ToString("D2") + ":" : string.Empty;
                string minsString = minutes.ToString("D2") + ":";
                string secString = sec.ToString("D2");

                return hoursString + minsString + secString;
            }
        }

        #region Vanilla Methods

        protected override void Start()
        {
            // The saved timer is loaded before base.Start, so the informer check sees the restored
            // countdown.
            LoadGarden();

            base.Start();

            // The 0.5 second interval matches the fixed 0.5 that UpdateProgress subtracts.
            InvokeRepeating("UpdateBuilding", 1f, 0.5f);

            // Lets the synchronizer subtract the pause time it reports from the countdown.
            Singleton<Main>.Instance.synchronizer.OnTimersSynchronize += SyncTimer;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                _startPauseTime = Common.DateTimeToUnixTimeStamp(DateTime.Now);
            }
            else
            {
                int now = Common.DateTimeToUnixTimeStamp(DateTime.Now);
                // A resume with no recorded pause subtracts nothing; a pause at 1000 and a resume
                // at 1060 removes 60 seconds.
                int interval = _startPauseTime != 0 ? now - _startPauseTime : 0;
                m_TimeLeftCrafting -= interval;
                _startPauseTime = 0;
            }
        }
        #endregion

        public override void OnStartWork()
        {
            // for not miss ready to drop resources for level 1, we call Drop start timer func 
            if (mapObject.currentLevel.level == 1)
            {
                // Restarts with the short initial delay and overwrites any saved countdown for
                // this building.
                DropTimer(true);
            }
        }

        #region Read/save functions
        private void LoadGarden()
        {
            // Each saved entry is a Hashtable matched by identifier and instance, and only the
            // first match is read.
            Hashtable mapBuildings = State.current.Map;
            ArrayList gardens = mapBuildings["gardens"] as ArrayList;

            bool findMe = false;
            if (gardens != null)
            {
                foreach (Hashtable item in gardens)
                {
                    string identifier = (string)item["identifier"];
                    int instance = (int)item["instance"];

                    if (mapObject.identifier == identifier && mapObject.instance == instance)
                    {
                        m_CraftStartTime = (double)item["craft_start"];
                        m_CraftEndTime = (double)item["craft_end"];
                        // Entries without resource or count fall back to the first daily prize
                        // type and a count of one.
                        int prizeType = (int)(item["craft_resource"] ?? (int)dailyPrizes[0].prizeType);
                        m_CraftResourceType = (Currency.CurrencyType)prizeType;
                        m_CraftResourceCount = (int)(item["craft_count"] ?? 1);

                        findMe = true;
                        break;
                    }
                }
            }

            if (!findMe)
            {
                // With no saved entry, an initial timer is started, which also creates and saves
                // the entry.
                DropTimer(true);
            }

            // The remaining time is worked out from the stored end and the current real time, so
            // the countdown carries across reloads; an end of 5000 with now at 4880 gives 120
            // seconds.
            if (m_CraftStartTime != 0 && m_CraftEndTime != 0)
            {
                m_TimeLeftCrafting = (float)(m_CraftEndTime - State.current.RealTime);
            }
        }

        public bool IsReadyToDrop => m_TimeLeftCrafting <= 0;

        private void DropTimer(bool isInitial = false)
        {
            m_CraftStartTime = State.current.RealTime;
            // Initial timers use m_InitialCraftDelay; otherwise level 2 with times {60, 300} waits
            // 300 seconds. The level must be at least 1 for the index to be valid.
            m_CraftEndTime = isInitial ?
                m_CraftStartTime + m_InitialCraftDelay
                : m_CraftStartTime + m_ElementsCraftTimes[mapObject.currentLevel.level - 1];

            m_TimeLeftCrafting = (float)(m_CraftEndTime - State.current.RealTime);

            var prize = GetPrize();
            // When no prize matches the level, the previous type and count are kept.
            if (prize != null)
            {
                m_CraftResourceType = prize.prizeType;
                m_CraftResourceCount = prize.prizeCount;
            }

            // Saved at once so the new timer is kept across a reload.
            SaveGarden();
        }

        private void SyncTimer(double secondsInPause)
        {
            m_TimeLeftCrafting -= (float)secondsInPause;
        }

        private void SaveGarden()
        {
            Hashtable mapBuildings = State.current.Map;
            ArrayList gardens = mapBuildings["gardens"] as ArrayList;

            // The matching entry is updated in place, or a new one is appended; a missing list is
            // created here and written back below.
            bool findMe = false;
            if (gardens != null)
            {
                foreach (Hashtable item in gardens)
                {
                    string identifier = (string)item["identifier"];
                    int instance = (int)item["instance"];

                    if (mapObject.identifier == identifier && mapObject.instance == instance)
                    {
                        item["craft_start"] = m_CraftStartTime;
                        item["craft_end"] = m_CraftEndTime;
                        item["craft_resource"] = (int)m_CraftResourceType;
                        item["craft_count"] = m_CraftResourceCount;

                        findMe = true;
                        break;
                    }
                }
            }
            else
            {
                gardens = new ArrayList();
            }

            if (!findMe)
            {
                Hashtable garden = new Hashtable() {
                    { "identifier", mapObject.identifier },
                    { "instance", mapObject.instance },
                    { "craft_start", m_CraftStartTime },
                    { "craft_end", m_CraftEndTime },
                    { "craft_resource", (int)m_CraftResourceType },
                    { "craft_count", m_CraftResourceCount },
                };
                gardens.Add(garden);
            }

            mapBuildings["gardens"] = gardens;
        }
        #endregion

        #region Informer
        public override void OnInformerClicked()
        {
            if (State.current.isAlien)
            {
                return;
            }

            if (mapObject.currentLevel.level < 1)
            {
                return;
            }

            // A click before the countdown ends does nothing here.
            if (IsReadyToDrop)
            {
                DropPrize();

                if (informer != null && informer.name == "InformerGarden")
                {
                    HideInformer();
                }
            }
        }

        public override void ShowInformer()
        {
            // Если здание выделено, то мы не должны показывать информеры - они
            // перекроют инфу по зданию

            if (mapObject.select.Selected())
            {
                return;
            }

            // Alien state and levels below 1 fall back to the base checks and never get the garden
            // informer.
            if (State.current.isAlien || mapObject.currentLevel.level < 1)
            {
                base.ShowInformer();
                return;
            }

            // Every one of the seven listed tutorials must have been played, and none may still be
            // active.
            bool isCurrentQuestsStarted = Tutorial.IsTutorialPlayed(Tutorial.Type.MapIntro) && !Tutorial.IsTutorialActive(Tutorial.Type.MapIntro) &&
                Tutorial.IsTutorialPlayed(Tutorial.Type.MapFlashback) && !Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback) &&
                Tutorial.IsTutorialPlayed(Tutorial.Type.FirstQuestNew) && !Tutorial.IsTutorialActive(Tutorial.Type.FirstQuestNew) &&
                Tutorial.IsTutorialPlayed(Tutorial.Type.Puzzle) && !Tutorial.IsTutorialActive(Tutorial.Type.Puzzle) &&
                Tutorial.IsTutorialPlayed(Tutorial.Type.SecondQuestNew) && !Tutorial.IsTutorialActive(Tutorial.Type.SecondQuestNew) &&
                Tutorial.IsTutorialPlayed(Tutorial.Type.ToDoList) && !Tutorial.IsTutorialActive(Tutorial.Type.ToDoList) &&
                Tutorial.IsTutorialPlayed(Tutorial.Type.Decoration) && !Tutorial.IsTutorialActive(Tutorial.Type.Decoration);

            bool isInActiveLoaction = mapObject.IsInClosedLocation(mapObject.map.LocationsManager.CurrentLocationId);

            if (mapObject.newCreated || isInActiveLoaction || isCurrentQuestsStarted == false)
                return;

            // With no prize set up for the current level, no informer is shown.
            if (GetPrize() == null)
                return;

            // When the prize is ready and the building is not upgrading, the garden bubble is
            // shown; otherwise any informer is removed and the countdown moves on.
            if (IsReadyToDrop && mapObject.upgrade.Upgrading() == false)
            {
                if (informer == null || informer.name != "InformerGarden")
                {
                    HideInformer();

                    informer = mapObject.CreateHUD("InformerGarden");

                    if (m_UseCustomBubblePosition)
                    {
                        informer.transform.localPosition = m_CustomBubblePosition;
                    }

                    ((MapObjectHUD.InformerGarden)informer).m_ResourceDustIcon.gameObject.SetActive(m_CraftResourceType == Currency.CurrencyType.Game);
                    ((MapObjectHUD.InformerGarden)informer).m_ResourceCoinIcon.gameObject.SetActive(m_CraftResourceType == Currency.CurrencyType.Premium);
                }    
            }
            else
            {
                HideInformer();
                // UpdateProgress calls ShowInformer once time is up, and ShowInformer then takes
                // the branch above unless upgrading, in which case UpdateProgress returns early.
                // Each call that reaches this branch while time remains also subtracts 0.5
                // seconds.
                UpdateProgress();
            }
        }

        public void ShowInformerHelperArrow()
        {
            if (informer != null)
            {
                ((MapObjectHUD.InformerGarden)informer).ShowArrow(TutorialArrow.Side.Left);
            }
        }

        private void UpdateProgress()
        {
            // Upgrading or newly created buildings freeze the countdown.
            if (mapObject.upgrade.Upgrading() || mapObject.newCreated)
            {
                return;
            }

            Map map = Singleton<Map>.Instance;
            bool selected = mapObject == map.MapObjectsController.selectedObject;

            if (m_TimeLeftCrafting > 0)
            {
                // Subtracts a fixed half second per call to match the polling interval, not the
                // time actually measured.
                m_TimeLeftCrafting -= 0.5f;

                if (selected)
                {
                    // The HUD garden button shows the timer only for the selected building.
                    map.m_HUD.UpdateGardenButton(true, TimerText);
                }
            }
            else
            {
                ShowInformer();

                if (selected)
                {
                    map.m_HUD.UpdateGardenButton(false, string.Empty);
                }
            }
        }

        protected virtual void UpdateBuilding()
        {
            UpdateProgress();
        }
        #endregion

        public void DropPrize()
        {
            // While upgrading, the click selects the building instead of dropping a prize.
            if (mapObject.upgrade.Upgrading())
            {
                mapObject.select.Select();
                return;
            }

            if (!IsReadyToDrop)
            {
                string alertRoad = I2.Loc.LocalizationManager.GetTermTranslation("alert_garden_craft_in_seconds");
                Singleton<Map>.Instance.m_HUD.ShowAlertTranslate($"{alertRoad} {TimerText}", false);
                return;
            }

            HideInformer();

            // Uses the type and count chosen when the timer last restarted; DropTimer then picks
            // the next ones.
            CreatePrize(m_CraftResourceType, m_CraftResourceCount);

            DropTimer();
            SaveGarden();

            Tutorial.Trigger(Tutorial.Signal.GardenPrizeDropped);
        }

        /// <summary>
        /// Levels 1 to 3 map to themselves, and any other level gives 0.
        /// </summary>
        public int GetBonusValue(int level)
        {
            switch (level)
            {
            case 1:
                return 1;
            case 2:
                return 2;
            case 3:
                return 3;
            }

            return 0;
        }

        /// <summary>
        /// returns random prize for the current building level
        /// </summary>
        public DailyPrize GetPrize()
        {
            // Filters dailyPrizes by the current level and picks one entry at random; the integer
            // Range excludes its upper bound, so three matches give index 0, 1 or 2.
            var prizesInMinSort = dailyPrizes.Select(s => s).Where(w => w.buildingLevel == mapObject.currentLevel.level).ToList();
            if (prizesInMinSort == null || prizesInMinSort.Count == 0)
                return null;

            return prizesInMinSort[UnityEngine.Random.Range(0, prizesInMinSort.Count)];
        }

        private void CreatePrize(Currency.CurrencyType currencyType, int prizeCount, bool isTutorial = false, float animationFactor = 1f)
        {
            PuzzleQuest quest = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
            // "endgame" labels the analytics event when no quest is current.
            string questId = quest != null ? quest.ID : "endgame";

            Hashtable parameters = new Hashtable()
            {
                { "Garden", mapObject.identifier },
                { "Quest", questId },
            };

            Prizes.CurrencyPrizeBase prize = null;
            // Other currency types create no prize object but still send analytics.
            switch (currencyType)
            {
            case Currency.CurrencyType.Game:
                parameters.Add("gameCoin", State.current.GameCurrency.Val);
                prize = mapObject.map.prizes.Create(mapObject, "dust", isTutorial, animationFactor) as Prizes.Dust;
                break;
            case Currency.CurrencyType.Premium:
                parameters.Add("premiumCoin", State.current.PremiumCurrency.Val);
                prize = mapObject.map.prizes.Create(mapObject, "coins", isTutorial, animationFactor) as Prizes.Coins;
                break;
            }

            parameters.Add("prizeCount", prizeCount);
            Analytics.SendCityAnalytic(Analytics.CityEventCategory.MillDust, parameters);
            if (prize != null)
            {
                // The count is set after creation; if the cast fails, prize is null and this step
                // is skipped.
                prize.SetCount(prizeCount);
            }
        }

        /// <summary>
        /// Passing true shows, and false hides, every child of the icon except the informer's own
        /// transform.
        /// </summary>
        public void MakeInformerInvisible(bool visible)
        {
            if (informer != null)
            {
                MapObjectHUD.InformerGarden informergarden = informer as MapObjectHUD.InformerGarden;
                if (informergarden != null)
                {
                    // Inactive children are included, so hidden parts can be shown again.
                    foreach (Transform t in informergarden.icon.GetComponentsInChildren<Transform>(true))
                    {
                        if (t != informergarden.transform)
                        {
                            t.gameObject.SetActive(visible);
                        }
                    }
                }
            }
        }
    }
}

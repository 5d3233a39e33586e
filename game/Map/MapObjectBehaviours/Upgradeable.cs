/*
 * Runs a map object's construction and level-up timeline. Build either shows level 0 for broken
 * objects, starts a timed upgrade from level 0, or jumps straight to level 1, counting the build
 * and paying prestige. Upgrade and ContinueUpgrade record the start and end times. When the end
 * time has already passed they call Done at once; otherwise they attach the upgrade prefab and
 * schedule a local notification. Done and Cancel both go through RemoveUpgradeComponent, which
 * clears the flag, the HUD, the notification and the prefab. Done then activates the next level
 * through SetActiveLevel and notifies buildings and HUDs, paying any prestige gain.
 */
using System.Linq;
using Core;
using Map.Prizes;
using Quests;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Map.MapObjectBehaviours
{
    public class Upgradeable : Base
    {
        /// <summary>
        /// Set by ContinueUpgrade and cleared only by RemoveUpgradeComponent. Upgrading() also
        /// requires the map object to be upgradeable.
        /// </summary>
        private bool upgrading;

        /// <summary>
        /// Both times are on the Game.State RealTime clock. The Destroy HUD and AddUpgradeComponent
        /// subtract that clock from them.
        /// </summary>
        private double startTime;

        private double endTime;

        /// <summary>
        /// Non-null only while an upgrade prefab is instantiated. Selectable reads it for blinking
        /// and for the bounce's bottom position.
        /// </summary>
        public MapObjectUpgrade mapObjectUpgrade;

        public Upgradeable(Map map, MapObject mapObject)
            : base(map, mapObject)
        {
        }

        public bool Upgrading()
        {
            return this.mapObject.upgradeable && this.upgrading;
        }

        public double StartTime
        {
            get { return this.startTime; }
        }

        public double EndTime
        {
            get { return this.endTime; }
            set { this.endTime = value; }
        }

        /// <summary>
        /// Prestige and the built count are awarded here only in the instant branch. In the timed
        /// branch, Done awards them when the upgrade finishes. OnBuild runs in every branch.
        /// </summary>
        public void Build()
        {
            var time = this.mapObject.GetFirstLevel().cost.CreateTime;
            if (this.mapObject.broken && this.mapObject.GetLevel(0) != null) 
            {
                // A broken object only shows level 0, and no timer starts.
                this.SetActiveLevel(0);
            }
            else if (time > 0 && this.mapObject.GetLevel(0) != null)
            {
                // Level 0 is made current before Upgrade, so the upgrade is timed from level 0.
                this.SetActiveLevel(0);
                this.Upgrade();
            }
            else
            {
                if (!this.mapObject.isDecoration)
                {
                    Singleton<GameQuestsSingleton>.Instance.AchievementManager.AddBuiltCount();
                }

                if (this.mapObject.GetFirstLevel().cost.prestige > 0 && !Game.State.current.isAlien)
                {
                    var prestigePrize = this.map.prizes.Create(this.mapObject, "prestige", false) as Prestige;
                    if (prestigePrize != null)
                    {
                        prestigePrize.SetCount((int)this.mapObject.GetFirstLevel().cost.prestige);
                    }

                    // Autocollect is set even when the prize could not be created as a Prestige.
                    Prestige.Autocollect = true;

                    if (prestigePrize != null)
                        prestigePrize.SetupAutocollect(this.map.m_HUD.m_CoinsDelayBeforeAutocollect);
                }

                this.SetActiveLevel(1);
            }

            this.mapObject.building.OnBuild();
        }

        public void Upgrade(bool makeInvisible = false)
        {
            var nextLevel = this.mapObject.GetNextLevel();
            if (nextLevel != null)
            {
                var dvLevel = 0;
                // The buff counts as active when buildingsMaxLevel has a "wonder" entry above 0.
                // The negated flag is passed to Misc.RoundTime.
                bool isBuffActivated = Singleton<Game.Main>.Instance.map.MapObjectsController.buildingsMaxLevel != null &&
                                            Singleton<Game.Main>.Instance.map.MapObjectsController.buildingsMaxLevel.TryGetValue("wonder", out dvLevel) && dvLevel > default(int);
                var time = Misc.RoundTime(nextLevel.cost.CreateTime, !isBuffActivated);
                if (this.mapObject.building != null)
                {
                    this.mapObject.building.OnUpgradeStart();
                }

                // The upgrade starts now and ends after the rounded time. With a time of 0 or
                // less, ContinueUpgrade finishes it immediately.
                this.ContinueUpgrade(Game.State.current.RealTime, Game.State.current.RealTime + time, false, makeInvisible);

                this.mapObject.select.UnSelect();

                var quest = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
                var currQuestString = quest != null ? quest.ID : "endgame";
                // The analytics entry is keyed by the identifier with the level current when the
                // upgrade starts.
                var anData = new System.Collections.Hashtable()
                {
                    {this.mapObject.identifier, this.mapObject.currentLevel.level},
                    {"gameCoin", Game.State.current.GameCurrency.Val},
                    {"Quest", currQuestString}
                };
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.UpdateBuilding, anData);
            }
        }

        /// <summary>
        /// Also takes stored times, so an upgrade whose end time has already passed completes at
        /// once instead of restarting its timer.
        /// </summary>
        public void ContinueUpgrade(double startTime, double endTime, bool spawnInsideHouse = true, bool makeInvisible = false)
        {
            this.upgrading = true;

            this.startTime = startTime;
            this.endTime = endTime;

            if (endTime <= Game.State.current.RealTime)
            {
                this.Done(makeInvisible);
            }
            else
            {
                this.AddUpgradeComponent();
            }
        }

        public void SetActiveLevel(int level, bool isNew = false, bool isNewCitizen = false, bool makeInvisible = false)
        {
            // Asking for the level that is already active toggles nothing. It only sets up
            // citizens again, unless the object is new or in a closed location.
            if (this.mapObject.currentLevel != null && this.mapObject.currentLevel.level == level)
            {
                if (!isNew && !this.mapObject.IsInClosedLocation(this.map.LocationsManager.CurrentLocationId))
                {
                    this.mapObject.SetUpCitizens(isNewCitizen);
                }

                return;
            }

            var activated = false;

            // Each level's game object is active only when its number matches. makeInvisible gives
            // the activated level's sprites alpha 0.
            foreach (var mapObjectLevel in this.mapObject.levels)
            {
                var active = mapObjectLevel.level == level;

                if (active)
                {
                    if (makeInvisible)
                    {
                        foreach (var sprite in mapObjectLevel.sprites)
                        {
                            sprite.color = new Color(1.0F, 1.0F, 1.0F, 0.0F);
                        }
                    }
                }

                mapObjectLevel.gameObject.SetActive(active);

                if (active)
                {
                    activated = active;
                    this.mapObject.currentLevel = mapObjectLevel;
                }
            }

            // A level that does not exist falls back to level 1 with default flags. Asking for 7
            // when only 0 to 5 exist shows level 1. If level 1 is missing too, no level stays
            // active.
            if (!activated && level != 1)
            {
                this.SetActiveLevel(1);
                return;
            }

            // A shared level is active when its levels array contains the requested number.
            foreach (var mapObjectSharedLevel in this.mapObject.sharedLevels)
            {
                var active = System.Array.Exists(mapObjectSharedLevel.levels, l => l == level);

                if (active)
                {
                    if (makeInvisible)
                    {
                        foreach (var mapObjectLevelSprite in mapObjectSharedLevel.sprites)
                        {
                            mapObjectLevelSprite.color = new Color(1.0F, 1.0F, 1.0F, 0.0F);
                        }
                    }
                }

                mapObjectSharedLevel.gameObject.SetActive(active);
            }

            if (!isNew)
            {
                if(!this.mapObject.IsInClosedLocation(this.map.LocationsManager.CurrentLocationId))
                    this.mapObject.SetUpCitizens(isNewCitizen);
            }

            this.mapObject.Reorder();
        }

        /// <summary>
        /// Has no effect unless an upgrade is running.
        /// </summary>
        public void FinishNow()
        {
            if (this.Upgrading())
            {
                this.Done();
            }
        }

        /// <summary>
        /// Expects a next level to exist. ContinueUpgrade calls it only while upgrading toward one.
        /// </summary>
        private void AddUpgradeComponent()
        {
            var nextLevel = this.mapObject.GetNextLevel();

            if (nextLevel.upgradePrefab != null)
            {
                var instance = Object.Instantiate(nextLevel.upgradePrefab);
                instance.transform.SetParent(this.transform);
                instance.transform.localScale = Vector3.one;
                // The prefab sits at the object's origin, offset slightly along z.
                instance.transform.localPosition = new Vector3(0.0F, 0.0F, -0.0009F);
                this.mapObjectUpgrade = instance.GetComponent<MapObjectUpgrade>();
                this.mapObjectUpgrade.mapObject = this.mapObject;
            }

            this.mapObject.Reorder();
            this.map.Dirty = true;

            // The notification lifetime is the remaining time truncated to an int. With an end of
            // 1000.7 and a now of 900, it is 100.
            var notificationLifeTime = (int)(this.endTime - Game.State.current.RealTime);

            string notificationTerm;
            // Level 0 means construction, either a restore or a new building. Any higher level is
            // an upgrade.
            if (this.mapObject.currentLevel.level == 0)
            {
                notificationTerm = this.mapObject.broken ? "notification_restore_complete" : "notification_building_complete";
            }
            else
            {
                notificationTerm = "notification_upgrade_complete";
            }

            // The "upgrade-" + UniqueIdentifier id matches the one RemoveUpgradeComponent cancels.
            Singleton<Notifications>.Instance.LocalNotification(
                "upgrade-" + this.mapObject.UniqueIdentifier,
                notificationLifeTime,
                string.Format(I2.Loc.LocalizationManager.GetTermTranslation(notificationTerm), I2.Loc.LocalizationManager.GetTermTranslation(this.mapObject.NameTerm)));
        }

        private void RemoveUpgradeComponent()
        {
            Singleton<Notifications>.Instance.CancelNotification("upgrade-" + this.mapObject.UniqueIdentifier);

            this.upgrading = false;
            this.mapObject.RemoveHUD("Upgrade");

            if (this.mapObjectUpgrade != null)
            {
                Object.Destroy(this.mapObjectUpgrade.gameObject);
                this.mapObjectUpgrade = null;
            }
        }

        public void Cancel()
        {
            this.RemoveUpgradeComponent();

            // Cancelling a new level-0 construction removes the object entirely. Broken or
            // higher-level objects keep their current level.
            if (this.mapObject.currentLevel.level == 0 && !this.mapObject.broken)
            {
                this.mapObject.Remove();
            }

            this.map.MapObjectsController.UpdateBuildingsCount();
            this.map.Dirty = true;
            if (this.mapObject.building != null)
            {
                this.mapObject.building.OnUpgradeCancel();
            }

            this.mapObject.select.UnSelect();
        }

        public void Done(bool makeInvisible = false)
        {
            var nextLevel = this.mapObject.GetNextLevel();
            // With no next level, nothing is cleared or changed.
            if (nextLevel == null)
            {
                return;
            }

            this.RemoveUpgradeComponent();

            // A completion at level 0 counts as a build, unless the object is a decoration. Any
            // later completion counts as an upgrade.
            if (this.mapObject.needSalute)
            {
                if (this.mapObject.currentLevel.level < 1)
                {
                    if (!this.mapObject.isDecoration)
                        Singleton<GameQuestsSingleton>.Instance.AchievementManager.AddBuiltCount();
                }
                else
                {
                    Singleton<GameQuestsSingleton>.Instance.AchievementManager.AddBuildingsUpgradedCount();
                }
            }

            var previousLevel = this.mapObject.currentLevel;
            this.SetActiveLevel(this.mapObject.currentLevel.level + 1, false, makeInvisible, makeInvisible);
            this.map.Dirty = true;
            if (this.mapObject.building != null)
            {
                this.mapObject.building.OnUpgrade();
                this.mapObject.building.OnStartWork();
            }

            this.mapObject.select.UnSelect();

            // Every building on the map gets OnLevelUp, not only this one.
            foreach (var mo in this.map.MapObjectsController.mapObjects)
            {
                if (mo.building != null)
                {
                    mo.building.OnLevelUp();
                }
            }

            if (this.mapObject.huds != null)
            {
                for (var i = 0; i < this.mapObject.huds.Count; i++)
                {
                    this.mapObject.huds.ElementAt(i).Value.OnUpgrade();
                }
            }

            map.MapObjectsController.UpdateBuildingsCount();

            // Only the prestige gained between levels is paid. Going from 10 to 30 gives a prize
            // of 20. Nothing is paid at 0 or less, or in the alien state.
            var prestigeAmount = (int)(this.mapObject.currentLevel.cost.prestige - previousLevel.cost.prestige);
            if (!Game.State.current.isAlien && prestigeAmount > 0)
            {
                var prestige = this.map.prizes.Create(this.mapObject, "prestige", false) as Prestige;
                if (prestige != null)
                {
                    prestige.SetCount(prestigeAmount);
                }

                Prestige.Autocollect = true;

                if (prestige != null)
                    prestige.SetupAutocollect(this.map.m_HUD.m_CoinsDelayBeforeAutocollect);
            }

            // Range with int bounds excludes 2, so either sound plays with equal chance.
            var lvlUp = UnityEngine.Random.Range(0, 2);
            SoundManager.PlaySFX(lvlUp == 0 ? "building_complete" : "mine_bonus_level_up_2");
        }
    }
}

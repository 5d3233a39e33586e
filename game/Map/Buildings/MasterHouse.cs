/*
 * Drives the master house informer for one element color set in the inspector. The informer
 * appears only after the MapIntro and MapFlashback tutorials are played and no longer active, and
 * only when the building is not new, not in a closed location and not upgrading. Clicking it opens
 * the element selection window and records a reminder for this color and level. While
 * IsShowElementReminder reports that reminder, the informer stays hidden. Building or showing the
 * informer also stores the level as the element level for the color, and alien state suppresses
 * all of this.
 */
using Game;
using Map.MapObjectHUD;
using UnityEngine;
using UnityEngine.UI;

namespace Map.Buildings
{
    public class MasterHouse : Base
    {
        [Tooltip("Master House Color")]
        [SerializeField]
        private InformerMaster.InformerColor _masterColor;

        public override void OnBuild()
        {
            if (State.current.isAlien)
            {
                return;
            }

            // Converts the inspector color to its element key and stores the building level under
            // that key.
            State.player.elementLevels.SetLevelByKey(InformerColorToElementKey(_masterColor), mapObject.currentLevel.level);
        }

        public override bool OnSelect()
        {
            if (State.current.isAlien)
            {
                return true;
            }

            HideInformer();
            return true;
        }

        /// <summary> Called when we click on HUD icon</summary>
        public override void OnInformerClicked()
        {
            if (State.current.isAlien)
            {
                return;
            }

            HideInformer();

            // If a reminder already exists for this color and level, the click only hides the
            // informer and opens nothing.
            if (State.player.elementLevels.IsShowElementReminder(_masterColor, mapObject.currentLevel.level))
            {
                return;
            }

            var window = DialogsManager.GetWindowFSMUnityUI("SelectElementsWindow", string.Empty);
            // Records the reminder and selects this element in the window before it is shown.
            SetNewElment();
            window.Show(.43f);
        }

        public void SetNewElment()
        {
            if (State.player.elementLevels.IsShowElementReminder(_masterColor, mapObject.currentLevel.level))
            {
                return;
            }

            HideInformer();

            State.player.elementLevels.AddShowElementReminder(_masterColor, mapObject.currentLevel.level);
            var window = DialogsManager.GetWindowReference<SelectElementSkinWindow>("SelectElementsWindow");
            window.SelectNewElement(InformerColorToElementKey(_masterColor));
        }

        public override void ShowInformer()
        {
            if (State.player.elementLevels.IsShowElementReminder(_masterColor, mapObject.currentLevel.level))
            {
                return;
            }

            if (State.current.isAlien)
            {
                return;
            }

            bool isCurrentQuestsStarted = Tutorial.IsTutorialPlayed(Tutorial.Type.MapIntro) && !Tutorial.IsTutorialActive(Tutorial.Type.MapIntro) &&
                Tutorial.IsTutorialPlayed(Tutorial.Type.MapFlashback) && !Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback);
            bool isInActiveLoaction = mapObject.IsInClosedLocation(mapObject.map.LocationsManager.CurrentLocationId);

            if (mapObject.newCreated || isInActiveLoaction || !isCurrentQuestsStarted)
                return;

            if (mapObject.upgrade.Upgrading() == false)
            {
                // The HUD is rebuilt only when it is missing or is a different informer, so
                // repeated calls keep the existing one.
                if (informer == null || informer.name != "InformerMaster")
                {
                    HideInformer();

                    informer = mapObject.CreateHUD("InformerMaster");
                    ((InformerMaster)informer).MasterColor = _masterColor;

                    State.player.elementLevels.SetLevelByKey(InformerColorToElementKey(_masterColor), mapObject.currentLevel.level);
                }
            }
            else
            {
                HideInformer();
            }
        }
        
        private ItemLevel.ElementKey InformerColorToElementKey(InformerMaster.InformerColor informerColor)
        {
            // Black is the fallback: a color without a case keeps Black and causes the error log
            // below.
            ItemLevel.ElementKey key = ItemLevel.ElementKey.Black;

            switch (informerColor)
            {
            case InformerMaster.InformerColor.Green:  key = ItemLevel.ElementKey.Green;  break;
            case InformerMaster.InformerColor.Red:    key = ItemLevel.ElementKey.Red;    break;
            case InformerMaster.InformerColor.Yellow: key = ItemLevel.ElementKey.Yellow; break;
            case InformerMaster.InformerColor.Blue:   key = ItemLevel.ElementKey.Blue;   break;
            }

            if ((key == ItemLevel.ElementKey.Black) || (key == ItemLevel.ElementKey.White))
            {
                Debug.LogError(string.Format("Incorrect color of Master House {0}: {1}", mapObject.identifier, key.ToString()));
            }

            return key;
        }
    }
}

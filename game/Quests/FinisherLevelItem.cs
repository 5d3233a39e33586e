/*
 * Button that launches a finisher level. Init stores the index and the pictograph flag. On click,
 * the index serves as both LevelIndex and Number, and QuestType is forced to Finisher whatever
 * type was passed to Init. Unlike the event node, it does not check whether the level is done.
 */
using Game;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;

namespace Quests
{
    public class FinisherLevelItem : BaseQuestLevelItem
    {
        private int _levelIndex;

        public void Init(QuestLevel level, QuestType type, int levelIndex, bool isNeedShowPictograph = false)
        {
            _levelIndex = levelIndex;
            Init(level, type, isNeedShowPictograph);
        }

        public override void OnClick()
        {
            // The finisher window is closed first, in both branches.
            DialogsManager.GetWindowFSMUnityUI("FinisherWindow").Hide(false, true);
            if (State.player.energyState.IsEnergyOver())
            {
                Singleton<Map.Map>.Instance.m_HUD.ForceBlockHud = true;
                DialogsManager.GetWindowFSMUnityUI("RenvevoHealthInProgressWindow").Show(0.43f);
                return;
            }
            GameQuestsSingleton.Instance.QuestsManager.IsMapLoaded = false;
            GameQuestsSingleton.Instance.QuestsManager.IsHUDLoaded = false;
            var matchSettings = CreateMatchParam();
            // The quest type is overridden here, so the type given to Init only reaches the base
            // fields.
            matchSettings.QuestType = QuestType.Finisher;
            matchSettings.LevelIndex = _levelIndex;
            matchSettings.Number = _levelIndex;
            matchSettings.ShowPlayNextLevelButton = false;
            matchSettings.ShowExitToTownButton = true;
            
            GameController.InitFromTown(matchSettings);
            Singleton<Game.Main>.Instance.synchronizer.SwitchToMatch3();
            Tutorial.Trigger(Tutorial.Signal.QuestMatchGame);
            SendStartGameAnalytic();
        }

    }
}

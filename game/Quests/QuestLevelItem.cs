/*
 * Button for a regular quest level. Init sets the base fields directly instead of calling the base
 * Init. It always shows the pictograph at a fixed 240×180 and the level number from the quests
 * manager. On click, running out of energy closes the quest window and shows the energy window.
 * Otherwise the level is handed to the quests manager to start the match.
 */
using Game;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;

namespace Quests
{
    public class QuestLevelItem : BaseQuestLevelItem
    {
        [SerializeField]
        private Text _levelNumberText;

        /// <summary>
        /// Exposes the substrate's transform to other code.
        /// </summary>
        public Transform EnableLevel { get { return EnabledLevel.gameObject.transform; } }

        public void Init(QuestLevel level, QuestType type)
        {
            LevelModel = level;
            QuestType = type;
            _levelNumberText.text = GameQuestsSingleton.Instance.QuestsManager.GetLevelNumber(level.ID).ToString();
            Mark.gameObject.SetActive(level.IsDone);
            EnabledLevel.sprite = LevelModel.IsDone ? CompleteSprite : EnabledSprite;
            EnabledLevel.raycastTarget = !LevelModel.IsDone;
            PictographImage.gameObject.SetActive(true);
            var cellSprite = LevelModel.IsDone ? CellSpriteComplete : CellSpriteAvailable;

            PictographImage.sprite = FieldPictographManager.GetPictographSprite(LevelModel.ID, cellSprite.texture, 240, 180);
        }

        public override void OnClick()
        {
            // The quest window is hidden only in this out-of-energy branch. On the normal path,
            // closing it is left to StartMatch3.
            if (State.player.energyState.IsEnergyOver())
			{
				Singleton<Map.Map>.Instance.m_HUD.ForceBlockHud = true;
				DialogsManager.GetWindowFSMUnityUI("QuestWindow").Hide(false, true);
				DialogsManager.GetWindowFSMUnityUI("RenvevoHealthInProgressWindow").Show(0.43f);
				return;
			}
            GameQuestsSingleton.Instance.QuestsManager.StartMatch3(LevelModel);
            Tutorial.Trigger(Tutorial.Signal.QuestMatchGame);
            SendStartGameAnalytic();
        }
    }
}

/*
 * Shared base for the map buttons that start a match-3 quest level. Subclasses call Init to store
 * the level model and quest type, and to render the field pictograph if asked. Their OnClick
 * handlers then use CreateMatchParam to build the launch settings and SendStartGameAnalytic to
 * report the start. Init must run before either helper, because both read LevelModel.
 */
using Game;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;

namespace Quests
{
    public abstract class BaseQuestLevelItem : MonoBehaviour
    {
        [SerializeField, Tooltip("Substrate Image")]
        protected Image EnabledLevel;

        [SerializeField, Tooltip("Complete mark")]
        protected Image Mark;

        [SerializeField, Tooltip("Complete Substrate Sprite")]
        protected Sprite CompleteSprite;

        [SerializeField, Tooltip("Enable Substrate Sprite")]
        protected Sprite EnabledSprite;

        [SerializeField, Tooltip("Pictograph Image")]
        protected Image PictographImage;

        [SerializeField, Tooltip("Sprite for create available cell in Pictograph")]
        protected Sprite CellSpriteAvailable;

        [SerializeField, Tooltip("Sprite for create complete cell in Pictograph")]
        protected Sprite CellSpriteComplete;

        protected QuestLevel LevelModel;

        protected QuestType QuestType;

        public abstract void OnClick();

        /// <summary>
        /// When the pictograph is shown, a finished level gets the complete mark and sprite, and
        /// its substrate stops taking raycasts. An unfinished level keeps the enabled sprite and
        /// stays clickable.
        /// </summary>
        protected void Init(QuestLevel levelModel, QuestType questType, bool isNeedShowPictograph = false)
        {
            LevelModel = levelModel;
            QuestType = questType;
            if (isNeedShowPictograph)
            {
                Mark.gameObject.SetActive(levelModel.IsDone);
                EnabledLevel.sprite = LevelModel.IsDone ? CompleteSprite : EnabledSprite;
                EnabledLevel.raycastTarget = !LevelModel.IsDone;
                PictographImage.gameObject.SetActive(true);
                var cellSprite = LevelModel.IsDone ? CellSpriteComplete : CellSpriteAvailable;
                var rect = PictographImage.rectTransform.rect;
                // The pictograph is rendered at twice the image's rect size. For example, a 120×90
                // rect gives a 240×180 canvas.
                var width = (int) rect.width * 2;
                var height = (int) rect.height * 2;
                PictographImage.sprite = FieldPictographManager.GetPictographSprite(LevelModel.ID,
                    cellSprite.texture, width, height);
            }
            else
            {
                // Without a pictograph, the substrate, the mark and the pictograph are all hidden.
                EnabledLevel.gameObject.SetActive(false);
                Mark.gameObject.SetActive(false);
                PictographImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fills the launch settings from the stored level model and the player's current element
        /// levels. Callers overwrite fields such as Number or QuestType afterwards.
        /// </summary>
        protected LoadMatch3Game CreateMatchParam()
        {
            var itemLevel = State.player.elementLevels;
            return new LoadMatch3Game
            {
                LevelPath = LevelModel.ID,
                Number = GameQuestsSingleton.Instance.QuestsManager.GetLevelNumber(LevelModel.ID),
                QuestType = QuestType,
                Stars = LevelModel.Stars,
                ShowExitToTownButton = LevelModel.ExitToTownButton,
                ShowPlayNextLevelButton = LevelModel.PlayNextLevelButton,
                m_BlueElementLevel = itemLevel.GetLevelByKey(ItemLevel.ElementKey.Blue),
                m_RedElementLevel = itemLevel.GetLevelByKey(ItemLevel.ElementKey.Red),
                m_YellowElementLevel = itemLevel.GetLevelByKey(ItemLevel.ElementKey.Yellow),
                m_GreenElementLevel = itemLevel.GetLevelByKey(ItemLevel.ElementKey.Green),
                m_BlackElementLevel = itemLevel.GetLevelByKey(ItemLevel.ElementKey.Black),
                m_WhiteElementLevel = itemLevel.GetLevelByKey(ItemLevel.ElementKey.White),
            };
        }

        /// <summary>
        /// Reports the level ID together with the player's current currencies and bonus counts. The
        /// bonus counts are cast to int.
        /// </summary>
        protected void SendStartGameAnalytic()
        {
            Analytics.SendCityLevelEvent(Analytics.CityEventCategory.StartGame,
                LevelModel.ID,
                State.player.PremiumCurrency.Val,
                State.player.GameCurrency.Val,
                (int) State.player.BombBonusCount,
                (int) State.player.FirstStartingBonusCount,
                (int) State.player.SecondStartingBonusCount,
                (int) State.player.ThirdStartingBonusCount
            );
        }
    }
}

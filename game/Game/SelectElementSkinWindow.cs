/*
 * Lets the player pick a skin level for each of the four element colours (blue, green, red,
 * yellow) and shows the pick on preview images. On enable, each colour's highest open level comes
 * from the map's master house for that colour. Its selected level comes from the player's saved
 * element levels. InitColor then locks the toggles above the open level, ticks the selected one
 * and paints the preview. Any toggle change repaints the preview and writes all four selections
 * back, and so does disabling the window. Calling SelectNewElement before the window is enabled
 * makes that colour jump to its highest open level.
 */
using I2.Loc;
using MatchGame;
using Quests;
using Map;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Adapters;

namespace Game
{
    public class SelectElementSkinWindow : MonoBehaviour
    {
        /// <summary>
        /// Toggles per colour, indexed by skin level: element i stands for level i, and its toggle
        /// image sprite is the skin used for that level.
        /// </summary>
        [SerializeField] private SelectElementDescription[] _greenElements;
        [SerializeField] private SelectElementDescription[] _blueElements;
        [SerializeField] private SelectElementDescription[] _redElements;
        [SerializeField] private SelectElementDescription[] _yellowElements;

        [Space] [Tooltip("Green element on window game field")] [SerializeField]
        private Image[] _greenElementsOnField;

        [Tooltip("Red element on window game field")] [SerializeField]
        private Image[] _redElementsOnField;

        [Tooltip("Yellow element on window game field")] [SerializeField]
        private Image[] _yellowElementsOnField;

        [Tooltip("Blue element on window game field")] [SerializeField]
        private Image[] _blueElementsOnField;

        /// <summary>
        /// Set by SelectNewElement and cleared at the end of OnEnable, so it affects only the next
        /// enable.
        /// </summary>
        private bool _addedNewElement;
        private ItemLevel.ElementKey _newColor;

        /// <summary>
        /// Scratch values that GetElementParam fills for one colour and that go straight to
        /// InitColor; they are overwritten for each colour in turn.
        /// </summary>
        private int open;
        private int select;

        void OnEnable()
        {
            GetElementParam(ref open, ref select, GameElementColor.Color.Blue, ItemLevel.ElementKey.Blue);
            InitColor(open, select, _blueElements, _blueElementsOnField);
            GetElementParam(ref open, ref select, GameElementColor.Color.Green, ItemLevel.ElementKey.Green);
            InitColor(open, select, _greenElements, _greenElementsOnField);
            GetElementParam(ref open, ref select, GameElementColor.Color.Red, ItemLevel.ElementKey.Red);
            InitColor(open, select, _redElements, _redElementsOnField);
            GetElementParam(ref open, ref select, GameElementColor.Color.Yellow, ItemLevel.ElementKey.Yellow);
            InitColor(open, select, _yellowElements, _yellowElementsOnField);

            _addedNewElement = false;
        }

        void GetElementParam(ref int open, ref int select, GameElementColor.Color _color, ItemLevel.ElementKey _elementKey)
        {
            open = Map.Map.Instance.MapObjectsController.GetLevelOfColorMasterHouse(_color);
            var levelGetter = State.player.elementLevels;
            // Right after a new skin is granted for this colour, the selection moves to the
            // highest open level instead of the saved choice, e.g. open level 3 selects level 3.
            if (_addedNewElement && _newColor == _elementKey)
                select = open;
            else
                select = levelGetter.GetLevelByKey(_elementKey);
        }

        void OnDisable()
        {
            SaveSelectLevel();
        }


        private void SaveSelectLevel()
        {
            var levelSetter = State.player.elementLevels;

            levelSetter.SetLevelByKey(ItemLevel.ElementKey.Blue, GetSelectLevel(_blueElements));

            levelSetter.SetLevelByKey(ItemLevel.ElementKey.Green, GetSelectLevel(_greenElements));

            levelSetter.SetLevelByKey(ItemLevel.ElementKey.Red, GetSelectLevel(_redElements));

            levelSetter.SetLevelByKey(ItemLevel.ElementKey.Yellow, GetSelectLevel(_yellowElements));
        }

        public void SelectNewElement(ItemLevel.ElementKey _masterColor)
        {
            _addedNewElement = true;
            _newColor = _masterColor;
        }

        private void InitColor(int openLevel, int selectLevel, SelectElementDescription[] elementToggles, Image[] onFieldElements)
        {
            // Example with openLevel 2 and five toggles: indices 0 to 2 become interactable and
            // lose any help button, while indices 3 and 4 are locked and get one.
            for (var i = 0; i < elementToggles.Length; i++)
            {
                var elementDescription = elementToggles[i];
                if (openLevel < i)
                {
                    AddHelpTittle(elementDescription);
                }
                else
                {
                    RemoveHelpTittle(elementDescription);
                }

                elementDescription.ElementToggle.interactable = openLevel >= i;
                elementDescription.ElementToggle.isOn = i == selectLevel;

                // Clearing first stops repeated enables from stacking one more handler on each
                // toggle every time.
                elementDescription.ElementToggle.onValueChanged.RemoveAllListeners();
                // The handler ignores the new value: any change, on or off, copies this toggle's
                // sprite to the field previews and saves all four colours.
                elementDescription.ElementToggle.onValueChanged.AddListener((a) =>
                {
                    InitGameFieldElements(elementDescription.ElementToggle.image, onFieldElements);
                    SaveSelectLevel();
                });

                // Only the selected level paints the previews during setup; if selectLevel is
                // outside the array, no preview changes.
                if (i != selectLevel)
                    continue;

                InitGameFieldElements(elementDescription.ElementToggle.image, onFieldElements);
            }

        }

        void AddHelpTittle(SelectElementDescription elementDescription)
        {
            // The help button sits on the toggle's target graphic; if one is already there,
            // nothing is added, so a second call adds no second click handler.
            var button = elementDescription.ElementToggle.targetGraphic.gameObject.GetComponent<Button>();

            if (button != null)
                return;

            button = elementDescription.ElementToggle.targetGraphic.gameObject.AddComponent<Button>();

            button.onClick.AddListener(() =>
            {
                var quest = GameQuestsSingleton.Instance.QuestsManager.Config.GetQuestById(elementDescription.OpenQuestId);

                var message = LocalizationManager.GetTermTranslation("level_new_element_skin_will_open");

                if (quest == null || string.IsNullOrEmpty(message))
                {
                    Map.Map.Instance.m_HUD.ShowAlertTranslate("level_new_element_skin_will_open_default");
                    return;
                }

                var levels = quest.Levels;

                // Level IDs lose their leading 'X' and '0' characters before parsing, e.g. "X0012"
                // becomes "12". An ID made only of those characters leaves an empty string, which
                // int.Parse rejects, and the quest must have at least one level.
                var firstText = int.Parse(levels[0].ID.TrimStart(new char[] { 'X', '0' })).ToString();
                var lastText = int.Parse(levels[levels.Count - 1].ID.TrimStart(new char[] { 'X', '0' })).ToString();

                Map.Map.Instance.m_HUD.ShowAlertTranslate(message, false, new[] { firstText, lastText });
            });
        }

        void RemoveHelpTittle(SelectElementDescription elementDescription)
        {
            var button = elementDescription.ElementToggle.targetGraphic.gameObject.GetComponent<Button>();
            if (button != null)
            {
                // Unlocked toggles lose the button, so clicking them no longer shows the lock
                // alert.
                Destroy(button);
            }
        }

        void InitGameFieldElements(Image toggleImage, Image[] onFieldElements)
        {
            foreach (var element in onFieldElements)
            {
                element.sprite = toggleImage.sprite;
            }
        }

        int GetSelectLevel(SelectElementDescription[] elementToggles)
        {
            var selectLevel = 0;

            // The last toggle that is on wins, e.g. states off, on, on give 2; with none on, level
            // 0 is returned.
            for (int i = 0; i < elementToggles.Length; i++)
            {
                if (elementToggles[i].ElementToggle.isOn)
                {
                    selectLevel = i;
                }
            }

            return selectLevel;
        }

        [System.Serializable]
        public struct SelectElementDescription
        {
            [SerializeField] public Toggle ElementToggle;
            [SerializeField] public string OpenQuestId;
        }
    }
}

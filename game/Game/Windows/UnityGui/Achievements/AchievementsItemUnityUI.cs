/*
 * Displays one achievement as a UI item. Assigning Item copies the title, description, reward and
 * point target into Text fields, and passes level and state to their own setters. The level setter
 * loads a shared star sprite from Resources to colour the first stars, then loads an icon whose
 * file name is built from the level number. The state setter turns on the single States object
 * picked by the state's int value. A level or state outside its range is still stored; only the
 * visuals are skipped and a warning is logged.
 */
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Game.Windows.UnityGui.Achievements
{
    public class AchievementsItemUnityUI : MonoBehaviour
    {
        /// <summary>
        /// Resources.Load paths are relative to a Resources folder; the star and icon file names
        /// are appended after a slash.
        /// </summary>
        public static readonly string AchievemntsResourcesPath = "WindowsUnityGUI/Sprites/ContentItems/Achievements";

        [Tooltip("Заголовок ачивки.")]
        public Text Title;
        [Tooltip("Уровни ачивки.")]
        public Image[] Levels;
        [Tooltip("Иконка ачивки.")]
        public Image Icon;
        [Tooltip("Описание ачивки.")]
        public Text Description;
        /// <summary>
        /// Every label in this array shows the same reward value.
        /// </summary>
        [Tooltip("Цены, отображаемые на ачивке.")]
        public Text[] Cost;
        [Tooltip("Текст, отображаемый на прогрессбаре.")]
        public Text ProgressText;
        /// <summary>
        /// The order must match the AchievementState enum, because the state's int value is used as
        /// the index.
        /// </summary>
        [Tooltip("Состояния ачивки.")]
        public GameObject[] States;

        /// <summary>
        /// The level's int value is both the star count and the icon number.
        /// </summary>
        public static AchievementLevel MinLevel { get { return AchievementLevel.First; } }
        public static AchievementLevel MaxLevel { get { return AchievementLevel.Three; } }

        private AchievementLevel _currentAchievementLevel;
        public AchievementLevel CurrentAchievementLevel
        {
            get { return _currentAchievementLevel; }
            set
            {
                // The value is stored even when out of range; only the visuals are skipped.
                _currentAchievementLevel = value;

                var intLevelValue = (int) value;

                if (intLevelValue >= (int) MinLevel && intLevelValue <= (int) MaxLevel)
                {
                    // The sprite is loaded again on every level assignment, since nothing caches
                    // it.
                    var levelUIIcon = UnityEngine.Resources.Load<Sprite>(string.Format("{0}/star_color_achiv", AchievemntsResourcesPath));
                    if (levelUIIcon != null)
                    {
                        // Level value n colours stars 0 to n-1, so Levels needs at least the
                        // MaxLevel value of entries.
                        for (var i = 0; i < intLevelValue; i++)
                        {
                            // Stars from index n upward are not touched, so they keep whatever
                            // sprite they already had.
                            Levels[i].sprite = levelUIIcon;
                        }
                    }
                    else
                    {
                        // A missing star sprite does not stop the icon load below.
                        Debug.LogWarning("Спрайт звезды не найден в папке с ресурсами. Проверьте путь к указанному файлу.");
                    }

                    // Value 2 loads win_achiv_002. Only single-digit values give this three-digit
                    // name.
                    var achievementIcon = UnityEngine.Resources.Load<Sprite>(string.Format("{0}/win_achiv_00{1}", AchievemntsResourcesPath, intLevelValue));
                    if (achievementIcon != null)
                    {
                        Icon.sprite = achievementIcon;
                    }
                    else
                    {
                        Debug.LogWarning("Спрайт иконки ачивки не найден в папке с ресурсами. Проверьте путь к указанному файлу.");
                    }
                }
                else
                {
                    // Nothing visual changes on this branch, so the previous stars and icon stay
                    // on screen.
                    Debug.LogWarning("Уровень ачивки не найден: индекс вышел за пределы.");
                }
            }
        }

        private AchievementState _currentAchievementState;
        public AchievementState CurrentAchievementState
        {
            get { return _currentAchievementState; }
            set
            {
                _currentAchievementState = value;
            
                var intLevelValue = (int) value;
                // The state's int value indexes States, and exactly one entry is left active.
                if (intLevelValue >= 0 && intLevelValue <= States.Length - 1)
                {
                    foreach (var item in States)
                    {
                        item.SetActive(false);
                    }
                    States[intLevelValue].gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogWarning("Состояние не найдено: индекс вышел за пределы.");
                }
            }
        }

        private AchievementItem _item;
        public AchievementItem Item
        {
            get { return _item; }
            set
            {
                // Item must be non-null and every UI field assigned. Level is set before state.
                _item = value;

                // A null value throws here, after _item has already been replaced.
                Title.text = _item.Title;
                CurrentAchievementLevel = _item.Level;
                Description.text = _item.Description;
                CurrentAchievementState = _item.State;
                // The current progress always shows 0, for example "0 / 150".
                ProgressText.text = string.Format("{0} / {1}", 0, _item.LevelPoints);      

                foreach (var item in Cost)
                {
                    // For example, a Reward of 25 puts "25" in every cost label.
                    item.text = _item.Reward.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Serializable so achievements can be edited as Inspector list entries.
    /// </summary>
    [System.Serializable]
    public class AchievementItem
    {
        [Tooltip("Заголовок ачивки.")]
        public string Title;
        [Tooltip("Уровень ачивки.")]
        public AchievementLevel Level;
        [Tooltip("Описание ачивки.")]
        public string Description;
        [Tooltip("Награда за ачивку.")]
        public int Reward;
        /// <summary>
        /// Range only limits the Inspector slider; code can still assign any int.
        /// </summary>
        [Tooltip("Количество очков, необходимое для набора, чтобы перейти на следующий уровень ачивки.")]
        [Range(0, 9999)]
        public int LevelPoints;
        /// <summary>
        /// Through the Item setter, this value picks which States entry is shown.
        /// </summary>
        [Tooltip("Состояние ачивки.\n\nНапример, выполненная или в прогрессе выполнения.")]
        public AchievementState State;
    }
}

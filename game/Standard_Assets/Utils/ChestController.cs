/*
 * Tints every chest Image with the Color of the settings entry whose Type matches the requested
 * ChestColor, and passes animation triggers to an Animator. The images, settings and animator are
 * assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Standard_Assets.Utils
{
    public class ChestController : MonoBehaviour
    {
        #region Inspector Settings
        /// <summary>
        /// Chest image by color.
        /// </summary>
        [SerializeField, Header("Chest settings"), Tooltip("Chest image by color")] private Image[] _images;

        /// <summary>
        /// Type settings.
        /// </summary>
        [SerializeField, Tooltip("Type settings")] private ChestSettings[] _settings;

        /// <summary>
        /// Animator component.
        /// </summary>
        [SerializeField] private Animator _animator;
        #endregion

        /// <summary>
        /// Chest colors.
        /// </summary>
        public enum ChestColor
        {
            /// <summary>
            /// None is 0, which is also the Type of a ChestSettings entry left unset.
            /// </summary>
            None    = 0,
            Red     = 1,
            Blue    = 2,
            Green   = 3,
            Bronze  = 4,
            Gold    = 5,
            Birch   = 6
        }

        /// <summary>
        /// Chest settings.
        /// </summary>
        [System.Serializable]
        public struct ChestSettings
        {
            public ChestColor Type;
            public Color      Color;
        }

        /// <summary>
        /// Инициализация цвета сундука.
        /// </summary>
        public void SetColor(ChestColor color)
        {
            // Every matching entry is applied in array order, so with duplicate Types the last one
            // wins. A color with no entry leaves the images unchanged.
            foreach (var setting in _settings)
            {
                // Пропускаем если цвет не совпадает.
                if (setting.Type != color) continue;
                foreach (var chestImage in _images)
                {
                    chestImage.color = setting.Color;
                }
            }
        }

        public void SetTrigger(string setTrigger)
        {
            _animator.SetTrigger(setTrigger);
        }
    }
}

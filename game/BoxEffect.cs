using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Эффект ящика (свечение)
/// </summary>
public class BoxEffect : MonoBehaviour
{
    /// <summary>
    /// Компоненты эффекта
    /// </summary>
    [SerializeField, Tooltip("Components for set color box")]
    private BoxComponents _components;

    /// <summary>
    /// Установка цвета боксу
    /// </summary>
    /// <param name="colors">Набор цветов боксу</param>
    public void SetColors(MatchGame.GameElementBoxView.BoxComponentsColor colors)
    {
        // Every array and single Image in BoxComponents must be assigned in the inspector, or this
        // throws.
        foreach (Image comp in _components.Around)
        {
            comp.color = colors.Around;
        }

        _components.Up.color = colors.Up;

        // Rivet and LatchSmall are left out, so they keep their prefab colours.
        foreach (Image comp in _components.Front)
        {
            comp.color = colors.Front;
        }

        _components.Slot.color = colors.Slot;

        foreach (Image comp in _components.FirstBlink)
        {
            comp.color = colors.FirstBlink;
        }

        _components.SecondBlink.color = colors.SecondBlink;

        foreach (Image comp in _components.StageBig)
        {
            comp.color = colors.StageBig;
        }

        foreach (Image comp in _components.StageSmall)
        {
            comp.color = colors.StageSmall;
        }

        foreach (Image comp in _components.LatchBig)
        {
            comp.color = colors.LatchBig;
        }
    }

    /// <summary>
    /// Формат для частей бокса
    /// </summary>
    [System.Serializable]
    public struct BoxComponents
    {
        /// <summary>
        /// Свечение вокруг бокса
        /// </summary>
        public Image[] Around;
        /// <summary>
        /// Свечение сверху бокса
        /// </summary>
        public Image Up;
        /// <summary>
        /// Свечение спереди бокса
        /// </summary>
        public Image[] Front;
        /// <summary>
        /// Свечение слота
        /// </summary>
        public Image Slot;
        /// <summary>
        /// Свечение первой мигалки
        /// </summary>
        public Image[] FirstBlink;
        /// <summary>
        /// Свечение второй мигалки
        /// </summary>
        public Image SecondBlink;
        /// <summary>
        /// Свечение большой стадии
        /// </summary>
        public Image[] StageBig;
        /// <summary>
        /// Свечение небольшой стадии
        /// </summary>
        public Image[] StageSmall;
        /// <summary>
        /// Свечение заклепки (не используется при установке цвета)
        /// </summary>
        public Image[] Rivet;
        /// <summary>
        /// Свечение маленькой задвижки (не используется при установке цвета)
        /// </summary>
        public Image LatchSmall;
        /// <summary>
        /// Свечение большой задвижки
        /// </summary>
        public Image[] LatchBig;
    }
}

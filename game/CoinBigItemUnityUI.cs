/*
 * Holds the inspector-set parts of a large coin item: a headline image with its sprites, outline
 * and title colours, a title text, a coloured triangle, and a set of bonus reward slots.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class CoinBigItemUnityUI : Game.Windows.UnityGui.Currency.CoinItemUnityUI
{
    [SerializeField]
    private Image _headLine;

    [Tooltip("Заголовок, содержащий описание.")]
    public Text Title;

    [SerializeField, Tooltip("")] 
    private BonusReward[] _rewards;

    [SerializeField, Tooltip("")] 
    public Transform Triangle;

    public Color[] _TringleColor;
    [Header("Head line settings")]
    public Sprite[] _SpriteHeadLine;
    public Outline _headLineOutLine;
    public Color[] _titleColor;

    /// <summary>
    /// Serializable, so each bonus slot appears in the inspector as one group of a root object, an
    /// icon and an amount text.
    /// </summary>
    [System.Serializable]
    public struct BonusReward
    {
        public GameObject _bonus;
        public Image _icon;
        public Text _amount;
    }

    private void UpdateSmallReward()
    {

    }
}

/*
 * A UI gift item whose animator, images and fill rotation are set in the Inspector. Code tints the
 * item by writing colours straight to those Image components, and keeps its match colour and an
 * off flag on the item itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame.Source
{
    /// <summary>
    /// Item for gift
    /// </summary>
    public class GiftItem : MonoBehaviour
    {
        [SerializeField] [Tooltip("Fill item animator")]
        private Animator _itemAnimator;


        [SerializeField] [Tooltip("Item  main color")]
        private Image _itemColor;
        
        [SerializeField] [Tooltip("Item main rune color")]
        private Image _itemRuneColor;

        [SerializeField] [Tooltip("Item filter color")]
        private Image _itemFilterColor;

        [SerializeField] [Tooltip("Item rune filter color")]
        private Image _itemRuneFilterColor;

        /// <summary>
        /// A fill rotation in degrees, limited to 0 to 360 in the Inspector and read through
        /// ItemFillEffectRotation.
        /// </summary>
        [SerializeField] [Tooltip("Item rotation for animation")] [Range(0, 360)]
        private int _itemFillEffectRotation;

        /// <summary>
        /// Sets the defaults: the item starts on, with no match colour.
        /// </summary>
        public GiftItem()
        {
            IsOff = false;
            MatchColor = GameElementColor.Color.None;
        }

        public GameElementColor.Color MatchColor { get; set; }

        public bool IsOff { get; set; }

        /// <summary>
        /// Write-only: setting it changes the Image colour at once. Like the other colour setters,
        /// it needs its Image assigned in the Inspector.
        /// </summary>
        public Color ItemColor { set { _itemColor.color = value; } }
        
        public Color ItemRuneColor { set { _itemRuneColor.color = value; } }

        public Color ItemFilterColor { set { _itemFilterColor.color = value; } }

        public Color ItemRuneFilterColor
        {
            set { _itemRuneFilterColor.color = value; }
        }

        public Animator ItemAnimator { get { return _itemAnimator; } }

        public int ItemFillEffectRotation { get { return _itemFillEffectRotation; } }
    }
}

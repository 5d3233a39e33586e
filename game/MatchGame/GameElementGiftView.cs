/*
 * Shows a gift spanning several cells, with colored items that are switched off one by one, and
 * blows up the field when killed. Init reads the model and, only on the main cell, builds the
 * five-item layout: it shows the root, shadow and core, centres the gift over its cell rectangle
 * and copies each color's settings into the matching item. OffGiftItem switches off one item of a
 * color, removes that color from the model and advances the core animation, while touches go to
 * the shared GiftController. Kill on the top-left cell records the explosion, creates the blow-up
 * and destroys the object after that task completes; other cells destroy their object at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MatchGame.Source;
using UnityEngine;

namespace MatchGame
{
    public class GameElementGiftView : SuperElementBaseView
    {
        [SerializeField]
        [Tooltip("5-piece gift components")]
        private GiftViewElements _giftFiveElements;
	    
        [Space]
        [SerializeField]
        [Tooltip("Settings for red items")]
        private ItemColors _redColor;
	    
        [SerializeField]
        [Tooltip("Settings for blue items")]
        private ItemColors _blueColor;

	    [SerializeField]
	    [Tooltip("Settings for green items")]
	    private ItemColors _greenColor;
	    
	    [SerializeField]
	    [Tooltip("Settings for black items")]
	    private ItemColors _blackColor;
	    
	    [SerializeField]
	    [Tooltip("Settings for yellow items")]
	    private ItemColors _yellowColor;
	    
	    [SerializeField]
	    [Tooltip("Settings for white items")]
	    private ItemColors _whiteColor;
	    

        /// <summary>
        /// Number of items still on; it starts at the number of colors in the gift description and
        /// drops by one in each OffGiftItem that finds an item.
        /// </summary>
        private int _onItemsCount;

        /// <summary>
        /// Set only on the main cell in InitViewElements; on other cells it is never filled.
        /// </summary>
        private GiftViewElements _giftCurrentElements;

        public GameElementGift GiftModel { get; private set; }
        
        public void Init()
        {
            GiftModel = (GameElementGift) ElementModel;

            _onItemsCount = GiftModel.Description.m_giftDescription.Colors.Count;

            // Every cell counts the colors, but only the main cell builds the visible layout.
            if(GiftModel.IsMainCell)
            {
                InitViewElements();
            }
        }

        private void InitViewElements()
        {
            List<GameElementColor.Color> colors = GiftModel.Description.m_giftDescription.Colors;
            // Any color count other than five throws, so the five-element layout is the only one
            // that can be chosen below.
            if(colors.Count != 5) {
                throw new ArgumentException("At the moment, only a gift with 5 elements is realized");
            }

            if(colors.Count == 5) {
                _giftCurrentElements = _giftFiveElements;
            }

            _giftCurrentElements.Root.SetActive(true);
            _giftCurrentElements.Shadow.SetActive(true);
            _giftCurrentElements.Core.SetActive(true);

            SetGiftPosition();

            // Color i configures item i, so the description's color order decides which item shows
            // which color; a None entry leaves its item unconfigured.
            for(int colorIndex = 0; colorIndex < colors.Count; colorIndex++)
            {
                switch (colors[colorIndex])
                {
                    case GameElementColor.Color.None:
                    break;
                    case GameElementColor.Color.Blue:
                        InitItem(colorIndex, GameElementColor.Color.Blue, _blueColor);
                    break;
                    case GameElementColor.Color.Green:
                        InitItem(colorIndex, GameElementColor.Color.Green, _greenColor);
                    break;
                    case GameElementColor.Color.Red:
                        InitItem(colorIndex, GameElementColor.Color.Red, _redColor);
                    break;
                    case GameElementColor.Color.Yellow:
                        InitItem(colorIndex, GameElementColor.Color.Yellow, _yellowColor);
                    break;
                    case GameElementColor.Color.Black:
                        InitItem(colorIndex, GameElementColor.Color.Black, _blackColor);
                    break;
                    case GameElementColor.Color.White:
                        InitItem(colorIndex, GameElementColor.Color.White, _whiteColor);
                    break;
                    default:
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Copies the four tint colors and records the match color that OffGiftItem later searches
        /// for.
        /// </summary>
        private void InitItem(int index, GameElementColor.Color itemColor, ItemColors colorSettings)
        {
            _giftCurrentElements.Items[index].ItemColor = colorSettings.ItemColor;
            _giftCurrentElements.Items[index].ItemRuneColor = colorSettings.ItemRuneColor;
            _giftCurrentElements.Items[index].ItemRuneFilterColor = colorSettings.ItemRuneFilterColor;
            _giftCurrentElements.Items[index].ItemFilterColor = colorSettings.ItemFilterColor;
            _giftCurrentElements.Items[index].MatchColor = itemColor;
        }

        /// <summary>
        /// Centres the gift between its two corner cells; for example, corners at (0, 0) and (200,
        /// -200) give a position of (100, -100).
        /// </summary>
        protected virtual void SetGiftPosition()
        {
            GameElementGift.GiftDescription description = GiftModel.Description.m_giftDescription;
            Vector2 topLeft = GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(description.TopLeftCell.Row, description.TopLeftCell.Column);
            Vector2 bottomRight = GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(description.BottomRightCell.Row, description.BottomRightCell.Column);

            transform.localPosition = (topLeft + bottomRight) / 2;
        }

        public void OffGiftItem(GameElementColor.Color color)
        {
            // Takes the first item of this color that is not yet off, so with two items of one
            // color each call switches off one more; with none left the call does nothing.
            GiftItem item = _giftCurrentElements.Items.FirstOrDefault(i => i.MatchColor == color && !i.IsOff);
            if(item == null) { //item already off
                return;
            }

            GiftModel.DeleteColor(color);
            _onItemsCount--;
            item.IsOff = true;

            item.ItemAnimator.enabled = true;
            item.ItemAnimator.SetTrigger("OffItem");

            // The core trigger is the number of items already off; for example, five items with
            // four still on give trigger "1", and the last item gives "5".
            string animationTrigger = (_giftCurrentElements.Items.Length - _onItemsCount).ToString();
            _giftCurrentElements.CoreAnimator.SetTrigger(animationTrigger);

            GameControllerBase.EffectController.CreateEffect(this, item.ItemFillEffectRotation);
        }

        public override void Touch(TouchController.TouchParams touchParams)
        {
            GameControllerBase.GiftController.MakeTouch(this, touchParams);
        }

        public override void Kill(CellView.KillEnemyParams killParams)
        {
            // Only the view on the top-left cell of the gift rectangle creates the explosion;
            // views on the other cells only remove themselves.
            if(GiftModel.Description.m_Row == GiftModel.Description.m_giftDescription.TopLeftCell.Row &&
               GiftModel.Description.m_Column == GiftModel.Description.m_giftDescription.TopLeftCell.Column)
            {
                GameControllerBase.GameFieldController.Stats.AddDestroyStat("GiftExplosion");

                CreateExplosion(killParams);
                // The top-left object is destroyed only after the blow-up task completes, not at
                // once.
                BlowUpSuperCellTask.OnTaskCompleted += () =>
                {
                    Destroy(gameObject);
                };
            }
            else {
                Destroy(gameObject);
            }
        }

        private void CreateExplosion(CellView.KillEnemyParams killParams)
        {
            GameControllerBase.EffectController.CreateEffect(this);

            CreateBlowUpTask(ExplosionEffectType.Gift, killParams, GetCellPosition());
            SetStartKillparams(killParams);

            // PrepareToKill runs for every row from 0 to 8 and every column from 0 to 11 with the
            // kill's visual state, before the element and super-cell deletions.
            for(int row = 0; row < 9; row++) {
                for(int column = 0; column < 12; column++) {
                    PrepareToKill(row, column, killParams.VisualState);
                }
            }

            DeleteElements();
            DeleteSuperCells();
        }

        public override int GetStarBonusPoints()
        {
            // A gift gives no star bonus points.
            return 0;
        }

        [Serializable]
        public struct GiftViewElements
        {
            [SerializeField]
            public Animator CoreAnimator;
            [SerializeField]
            public GameObject Root;
            [SerializeField]
            public GameObject Shadow;
            [SerializeField]
            public GameObject Core;
            [SerializeField]
            public GiftItem[] Items;
        }

        [Serializable]
        public struct ItemColors
        {
            [SerializeField]
            public Color ItemColor;
            [SerializeField]
            public Color ItemRuneColor;
            [SerializeField]
            public Color ItemFilterColor;
            [SerializeField]
            public Color ItemRuneFilterColor;
        }
    }
}

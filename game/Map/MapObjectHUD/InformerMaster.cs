/*
 * Informer for a coloured master house: after the base informer starts, it picks the sprite set
 * that matches MasterColor and shows the entry for that colour's master-house level.
 */
using MatchGame;
using System;
using UnityEngine;

namespace Map.MapObjectHUD
{
    public class InformerMaster: Informer
	{
        public enum InformerColor
		{
			Green,
			Red,
			Yellow,
			Blue
		}

		[Tooltip("Green elements icons")][SerializeField] private Sprite[] _greenSprites;
		[Tooltip("Red elements icons")][SerializeField] private Sprite[] _redSprites;
		[Tooltip("Yellow elements icons")][SerializeField] private Sprite[] _yellowSprites;
		[Tooltip("Blue elements icons")][SerializeField] private Sprite[] _blueSprites;

		[Tooltip("Informer image")]
		[SerializeField]private SpriteRenderer _elementSprite;

		/// <summary>
		/// Must be set before Start runs, because Start reads it only once.
		/// </summary>
		public InformerColor MasterColor { get; set; }

		protected override void Start()
		{
			base.Start();

			switch(MasterColor)
			{
				case InformerColor.Green:
					// The level is used directly as the index, so level 0 shows the first sprite
					// and each array needs more entries than the highest level.
					int greenLevel = map.MapObjectsController.GetLevelOfColorMasterHouse(GameElementColor.Color.Green);
					_elementSprite.sprite = _greenSprites[greenLevel];
					break;
				case InformerColor.Red:
					int redLevel = map.MapObjectsController.GetLevelOfColorMasterHouse(GameElementColor.Color.Red);
					_elementSprite.sprite = _redSprites[redLevel];
					break;
				case InformerColor.Yellow:
					int yellowLevel = map.MapObjectsController.GetLevelOfColorMasterHouse(GameElementColor.Color.Yellow);
					_elementSprite.sprite = _yellowSprites[yellowLevel];
					break;
				case InformerColor.Blue:
					int blueLevel = map.MapObjectsController.GetLevelOfColorMasterHouse(GameElementColor.Color.Blue);
					_elementSprite.sprite = _blueSprites[blueLevel];
					break;
				default:
					// Any value outside the four colours throws.
					throw new ArgumentOutOfRangeException();
			}
		}

	}
}

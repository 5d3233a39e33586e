/*
 * Holds the tuning numbers shared across the match game: field limits, cell spacing for play,
 * editor and tutorial layouts, swap and effect timings, super element scores and magic dust
 * rewards, bonus counts and prices, and star bonus tiers. Most values are const, so they are
 * compiled into the code that reads them and a change needs a rebuild of that code. The tiers,
 * super cell coefficients and SuperCellsTypes are static fields and can be changed at run time.
 */
namespace MatchGame
{
    public static class GameConfig
    {
        public const int m_EditorVersion = 1;
        /// <summary>
        /// The largest field size: 12 wide by 9 high.
        /// </summary>
        public const int m_MaxFieldWidth = 12;
        public const int m_MaxFieldHeight = 9;
        public const int m_TutorialEditorCellSpaceX = 64;
        public const int m_TutorialEditorCellSpaceY = 64;
        public const int matcherCount = 3;
        public const int m_CellSpaceX = 76;
        public const int m_CellSpaceY = 76;
        public const int m_EditorCellSpaceX = 64;
        public const int m_EditorCellSpaceY = 64;
        public const int m_LampGrades = 3;
        public const float m_swapElementsTime = 0.1f;
        public const float m_moveElementsSpeed = 0.058f;
        /// <summary>
        /// Star bonus points per element type; FireRingView and FireSparkView return
        /// m_fireRingPoints and m_fireSparkPoints from GetStarBonusPoints.
        /// </summary>
        public const int m_lightStarPoints = 1;
        public const int m_smallLightningPoints = 100;
        public const int m_fireSparkPoints = 200;
        public const int m_fireRingPoints = 150;
        public const int m_sphereOfFirePoints = 300;
        public const int m_bigLightningPoints = 150;
        public const int MagicDustSmallLightning = 2;
        public const int MagicDustFireRing = 3;
        public const int MagicDustBigLightning = 3;
        public const int MagicDustFireSpark = 4;
        public const int MagicDustSphereOfFire = 6;
        public const int MagicDustStar = 6;
        public const int MagicDustTwoStar = 20;
        public const float DelayFinishDestroySuperCell = 0.1f;
        public const float DelayBetweenGeneration = 0.1f;
        public const float OffsetBetweenDestroy = 0.1f;
        public const int TimeConvertCoeff = 5;
        public const int BombBonusDefaultCount = 3;
        public const int FirstIntroductoryBonusDefaultCount = 3;
        public const int SecondIntroductoryBonusDefaultCount = 3;
        public const int ThirdIntroductoryBonusDefaultCount = 3;
        public const int FirstIntroductoryBonusOnePiecePrice = 50;
        public const int SecondIntroductoryBonusOnePiecePrice = 70;
        public const int ThirdIntroductoryBonusOnePiecePrice = 90;
        public const float m_swapDistance = 50f;
        public const float m_selectedFrameFadeTime = 0.73f;
        public const float m_superCellDelayBeforeDestroyElement = 0f;
        public const float m_smallStarMovementTime = 0.8f;
        public const float m_starBonusPlaceTime = 0.1f;
        public const float m_starBonusPlaceSpeed = 700f;
        public const float m_delayShuffleToFade = 0.01f;
        public const float m_lampSizedTime = 0.2f;
        public const float m_bigExplosionDelay = 0.3f;
        public const float m_longTapTimer = 0.15f;
        public const float ShowMatchHelpetTime = 5f;
        public const float StopCreateSuperInInterval = 0.08f;
        public const float StopDestroyInIntervalByMatch = 0.5f;
        public const float StopDestroyInIntervalBySuper = 0.8f;
        public const float DestroyBySuperSpeed = 0f;

        /// <summary>
        /// Ten tiers in ascending order, with the last three all equal to 50000000.
        /// </summary>
        public static int[] m_BonusStarTiers = new int[] { 5000, 6000, 7000, 8000, 9000, 10000, 11000, 50000000, 50000000, 50000000 };

        public static int m_superCellCoeffX1 = 10;
        public static int m_superCellCoeffX2 = 15;
        public static int m_superCellCoeffX3 = 15;
        public static int m_superCellCoeffX4 = 20;

        /// <summary>
        /// Four super element types, with BigLightning listed in both orientations.
        /// </summary>
        public static GameElementSuper.SuperElementType[] SuperCellsTypes = new GameElementSuper.SuperElementType[] {
            GameElementSuper.SuperElementType.SmallLightning_h,
            GameElementSuper.SuperElementType.FireRing,
            GameElementSuper.SuperElementType.BigLightning_h,
            GameElementSuper.SuperElementType.BigLightning_v
        };
    }
}

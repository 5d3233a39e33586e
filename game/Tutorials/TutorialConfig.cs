/*
 * Fixed tutorial timings and counts: the float constants are durations for arrows, autocollect,
 * HUD items and windows, and the ints are coin, dust and show counts.
 */
namespace Tutorials
{
    public static class TutorialConfig
    {
        /// <summary>
        /// Because these are const, their values are copied into each referencing assembly at
        /// compile time, so a change needs those assemblies rebuilt.
        /// </summary>
        public const float m_ThirdQuestQuestWindowHelperArrowTime = 3f;
        public const float m_FourthQuestQuestButtonHelperArrowTime = 3f;
        public const float m_FourthQuestQuestWindowHelperArrowTime = 3f;
        public const float m_FifthQuestQuestButtonHelperArrowTime= 4.5f;
        public const float m_FifthQuestQuestWindowHelperArrowTime= 3f;
        public const float m_PuzzlePuzzleRewardHelperArrowTime = 3f;
        public const float m_DustTutorialAutocollectTime = 6f;
        public const float m_PrestigeTutorialAutocollectTime = 6f;
        public const float m_NewHudElementAppearingTime = 0.45f;
        public const float m_WindowOpeningTime = 0.3f;
        public const float m_WindowClosingTime = 0.16f;
        public const int m_CoinsTutorialCoinsCount = 200;
        public const int m_DustTutorialDustCount = 250;
        public const float m_PrestigeTutorialScrollAnimationTime = 1f;
        public const int m_Match3IntroBonusesTutorialShowCount = 3;
    }
}

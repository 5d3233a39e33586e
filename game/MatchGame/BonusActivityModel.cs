/*
 * Serializable record of one bonus type's activity and tutorial settings, given to tutorial code
 * as a TutorialBonusActivityDescription built on each read.
 */
namespace MatchGame
{
    using UnityEngine;

    [System.Serializable]
    public class BonusActivityModel
    {
        /// <summary>
        /// Unity stores enum fields by number: SmallLightning through Star take 0 to 5 implicitly
        /// and the rest carry explicit values, so reordering or inserting members changes what
        /// saved data means.
        /// </summary>
        public enum BonusType
        {
            SmallLightning,

            FireRing,
            FireSpark,
            BigLightning,
            FireSphere,

            Star,

            FirstLevelBonus = 21,
            SecondLevelBonus = 22,

            FirstInroductoryBonus = 31,
            SecondIntroductoryBonus = 32,
            ThirdIntroductoryBonus = 33,

            Points = 41
        }

        /// <summary>
        /// Every get returns a fresh copy; m_ShowInTutorial and m_LocalizationKey land in
        /// m_ShowTutorial and m_TutorialLocalizationKey.
        /// </summary>
        public GameObjectsFactory.TutorialGlobalSettingsDescription.TutorialBonusActivityDescription BonusActivityDescription
        {
            get
            {
                return new GameObjectsFactory.TutorialGlobalSettingsDescription.TutorialBonusActivityDescription()
                {
                    m_BonusType = m_BonusType,
                    m_IsActive = m_IsActive,
                    m_RestoreEveryLaunch = m_RestoreEveryLaunch,
                    m_ShowTutorial = m_ShowInTutorial,
                    m_TutorialLocalizationKey = m_LocalizationKey
                };
            }
        }

        public BonusType m_BonusType;
        [HideInInspector]
        public bool m_IsActive;
        [HideInInspector]
        public bool m_RestoreEveryLaunch;
        [HideInInspector]
        public bool m_ShowInTutorial;
        [HideInInspector]
        public string m_LocalizationKey;
    }
}

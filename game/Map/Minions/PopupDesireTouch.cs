/*
 * Handles taps on a minion's desire popup, which has a building variant showing a decoration
 * sprite and a remaining count, and a reward variant showing prestige or premium currency sprites.
 * Taps are ignored during special-citizen scenes and during the decoration and prestige tutorials.
 * Otherwise the minion's phrase is cut off and the callback set through SetCallback runs.
 */
using System;
using TMPro;
using UnityEngine;

namespace Map.Minions
{
    public class PopupDesireTouch : PopupTouch
    {
        public GameObject[] m_CloudAnimationGO;

        [Header("Building fields")]
        public GameObject m_BuildingVariantGO;
        public tk2dSprite m_DecorationSprite;
        public Vector2 m_DecorationBoundsAndScaleRatio;
        public tk2dSprite m_CountCloud;
        public TextMeshPro m_CountLeft;

        [Header("Reward fields")]
        public GameObject m_RewardVariantGO;
        public tk2dSprite m_PrestigeSprite;
        public tk2dSprite m_PremiumCurrencySprite;
        
        public override void OnClick()
        {
            if (Singleton<SpecialCitizensController>.Instance.IsPlaying || Tutorial.IsTutorialActive(Tutorial.Type.Decoration) ||
                Tutorial.IsTutorialActive(Tutorial.Type.Prestige))
                return;
            
            Singleton<CharacterPhrasesManager>.Instance.ForceShutUp();
            if(clickCallback != null)
                clickCallback();
        }
    }
}

/*
 * Handles taps on a help-desire popup that shows an icon of the wanted object, using the same
 * gating as the desire popup: no response during special-citizen scenes or the decoration and
 * prestige tutorials.
 */
using System;
using Game;
using TMPro;
using UnityEngine;

namespace Map.Minions
{
    public class PopupHelpDesireTouch : PopupTouch
    {
        public GameObject[] m_CloudAnimationGO;
        public SpriteRenderer m_DesiredObjectIcon;

        public override void OnClick()
        {
            if (Singleton<SpecialCitizensController>.Instance.IsPlaying || Tutorial.IsTutorialActive(Tutorial.Type.Decoration) ||
                Tutorial.IsTutorialActive(Tutorial.Type.Prestige))
                return;
            
            // Phrases are silenced before the callback so the callback starts without a phrase
            // still showing.
            Singleton<CharacterPhrasesManager>.Instance.ForceShutUp();
            if(clickCallback != null)
                clickCallback();
        }
    }
}

/*
 * Animates a circular star-bonus slider toward a target fill and fires OnFullFillAction when the
 * shown value reaches 1. SliderValue stores the clamped target, and Fill starts at most one
 * progression from the shown value to that target. When a progression finishes, Fill runs again,
 * so targets set mid-animation are reached in turn. Setting zero resets the slider at once and
 * bumps a version counter, so callbacks from a running progression are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class StarBonusSliderController : MonoBehaviour
    {
        public bool IsFilling { get; private set; } 

        [SerializeField, Tooltip("Star bonus progress slider")]
        private CircleSlider _starCircleSlider;

        [SerializeField, Tooltip("Slider Image")]
        private Image _sliderImg;

        [SerializeField, Tooltip("Effect for full fill star bonus slider")]
        private ParticleSystem _waiteParticleEffect;

        [SerializeField, Tooltip("Star Image")]
        private Image _fieldStarImg;


        [SerializeField, Tooltip("Speed slider filling")] 
        private float _speed = 10f;

        public Action OnFullFillAction { get; set; }

        private float _logicSliderValue;
        private float _viewSliderValue;
        /// <summary>
        /// Incremented on every reset to zero. Each progression captures the current value and does
        /// nothing once it differs.
        /// </summary>
        private int _fillVersion;

        public bool IsFullViewState
        {
            get { return Mathf.Approximately(_viewSliderValue, 1f); }
        }


        public float SliderValue
        {
            set
            {
                // Values are clamped: 1.4 becomes 1, and -0.2 becomes 0, which triggers the reset.
                _logicSliderValue = Mathf.Clamp(value, 0f, 1f);
                if (Mathf.Approximately(_logicSliderValue, 0f))
                {
                    _fillVersion++;
                    IsFilling = false;
                    _viewSliderValue = 0f;
                    _starCircleSlider.Value = 0;
                    EnableWaitEffect = false;
                }
                Fill();
            }
        }


        private bool EnableWaitEffect
        {
            set
            {
                if (_waiteParticleEffect == null)
                {
                    Debug.LogError("m_WaiteParticleEffect is not set on the StartBonusController");
                    return;
                }
                if (value)
                {
                    _waiteParticleEffect.Play();
                }
                else
                {
                    _waiteParticleEffect.Stop();
                }
                
            }
        }


        private void Fill()
        {
            // A running progression is not restarted; its completion calls Fill again to pick up
            // the newest target. Example: if 0.8 is set while filling from 0.3 to 0.5, the fill
            // continues to 0.5 and then animates from 0.5 to 0.8.
            if (IsFilling)
            {
                return;
            }
            if (Mathf.Approximately(_logicSliderValue, _viewSliderValue))
            {
                return;
            }

            IsFilling = true;
            int version = _fillVersion;
            
            MonoSingleton<CoroutineManager>.Instance.SetProgression(this, _viewSliderValue, _logicSliderValue, _speed, (t) =>
            {
                if (version != _fillVersion)
                {
                    return;
                }
                _starCircleSlider.Value = t;
                _viewSliderValue = t;
            }, ()=>
            {
                if (version != _fillVersion)
                {
                    return;
                }
                // In the full state the wait particles play and OnFullFillAction runs before the
                // next Fill.
                if (IsFullViewState)
                {
                    EnableWaitEffect = true;
                    if (OnFullFillAction != null)
                    {
                        OnFullFillAction();
                    }
                }
                else
                {
                    EnableWaitEffect = false;
                }
                IsFilling = false;
                Fill();
                return;
            });
        }


        public void PlayExplotionSlider()
        {
            GameControllerBase.EffectManager.GetEffect<BonusPanelExplosion>("BonusPanelExplosion-Star")
                .Configuration(_starCircleSlider.transform.position, new Image[] { _sliderImg }).Play(null, null);
        }
    }
}

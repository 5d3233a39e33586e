/*
 * Keeps a Slider and a Toggle showing one on/off state, where slider 0 with the toggle off means
 * disabled and slider 1 with the toggle on means enabled. Construct it, then call Init to wire
 * listeners and set the start state. Each side changes the other in code, and the two block flags
 * swallow the one echo event that such a change raises, so the pair does not loop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Game.Windows.UnityGui.Components
{
    public class ToggleSliderController
    {
        Slider m_slider;
        Toggle m_toggle;

        /// <summary>
        /// Each flag is raised just before a change made in code and cleared by the handler its
        /// event reaches, which then returns without acting.
        /// </summary>
        bool m_blockerToggle;
        bool m_blockSlider;
        System.Action _onChanged;

        private bool _isInitComplete;

        public ToggleSliderController(Slider slider, Toggle toggle, System.Action onChanged)
        {
            m_slider = slider;
            m_toggle = toggle;

            m_blockerToggle = false;
            m_blockSlider = false;

            _onChanged = onChanged;
        }

        public void Init(bool isDisabled)
        {
            if (_isInitComplete)
            {
                return;
            }

            var eventTrigger = m_slider.GetComponent<EventTrigger>();
            if (eventTrigger != null)
            {
                var pointerClick = new EventTrigger.Entry();
                pointerClick.eventID = EventTriggerType.PointerClick;
                pointerClick.callback.AddListener((data) => { OnPointerClicked(); });
                eventTrigger.triggers.Add(pointerClick);
            }
            else
            {
                // Returns before marking itself complete, so a later Init call tries again.
                Debug.LogError("can't find EventTrigger on slider component");
                return;
            }
            // Value listeners are added only when a callback was given; with none, only clicks on
            // the slider move the pair.
            if (_onChanged != null)
            {
                m_toggle.onValueChanged.AddListener((val) => { OnToggleChanged(true); });
                m_slider.onValueChanged.AddListener((val) => { OnSliderChanged(true); });
            }

            if (isDisabled)
            {
                // The value is set and its flag raised only when it differs, because an equal
                // value raises no change event to clear the flag.
                if (!Mathf.Approximately(m_slider.value, 0f))
                {
                    m_blockSlider = true;
                    m_slider.value = 0f;
                }
                if (m_toggle.isOn)
                {
                    m_blockerToggle = true;
                    ExecuteEvents.Execute<IPointerClickHandler>(m_toggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                }
            }
            else
            {
                if (!Mathf.Approximately(m_slider.value, 1f))
                {
                    m_blockSlider = true;
                    m_slider.value = 1f;
                }
                if (!m_toggle.isOn)
                {
                    m_blockerToggle = true;
                    ExecuteEvents.Execute<IPointerClickHandler>(m_toggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                }
            }

            _isInitComplete = true;
        }

        void OnPointerClicked()
        {
            // The toggle handler flips the slider and the slider handler then flips the toggle.
            // Passing false keeps either from calling the callback, so it runs once, below.
            OnToggleChanged(false);
            OnSliderChanged(false);

            if (_onChanged != null)
            {
                _onChanged();
            }
        }

        void OnToggleChanged(bool needActivateCallback)
        {
            if (m_blockerToggle)
            {
                m_blockerToggle = false;
                return;
            }

            m_blockSlider = true;
            // A value near 0 becomes 1, and anything else, such as 0.4, becomes 0.
            m_slider.value = Mathf.Approximately(m_slider.value, 0f) ? 1f : 0f;

            if (needActivateCallback && _onChanged != null)
            {
                _onChanged();
            }
        }

        void OnSliderChanged(bool needActivateCallback)
        {
            if (m_blockSlider)
            {
                m_blockSlider = false;
                return;
            }

            m_blockerToggle = true;
            ExecuteEvents.Execute<IPointerClickHandler>(m_toggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

            if (needActivateCallback && _onChanged != null)
            {
                _onChanged();
            }
        }
    }
}

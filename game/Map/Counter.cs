using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Map
{
    // Base of the HUD counters (coins, game currency, energy, prestige, quest stars...): shows
    // GetValue() in m_label, grouped with commas ("1,200"). When the value changes the shown number
    // runs to the new one at m_speed (about that share of the gap per second, one unit at least),
    // the label swells to m_scale meanwhile and shrinks back over m_scaleTime once the number
    // arrives; completeAction is raised then. On enable the current value is shown at once.
    public abstract class Counter : MonoBehaviour
    {
        [Tooltip("Label that shows the value")] public Text m_label;
        [Tooltip("How fast the shown value runs to a new one")] public float m_speed = 10f;
        [Tooltip("Label scale while the value changes")] public float m_scale = 1.5f;
        [Tooltip("Time to swell and to shrink back")] public float m_scaleTime = 0.5f;

        public event Action completeAction;

        private float m_shown;
        private int m_shownInt;
        private bool m_changing;
        private Tween.Base m_tween;

        protected abstract int GetValue();

        protected virtual void OnUpdate(int value, bool onEnabled = false)
        {
            if (m_label != null)
                m_label.text = value.ToString("N0", CultureInfo.InvariantCulture);
        }

        private void OnEnable()
        {
            StopPulse();
            if (m_label != null)
                m_label.transform.localScale = Vector3.one;
            m_changing = false;
            m_shownInt = GetValue();
            m_shown = m_shownInt;
            OnUpdate(m_shownInt, true);
        }

        private void OnDisable()
        {
            StopPulse();
        }

        private void Update()
        {
            int target = GetValue();
            if (target == m_shownInt && !m_changing)
                return;

            if (!m_changing)
            {
                m_changing = true;
                Pulse(m_scale);
            }

            float gap = Mathf.Abs(target - m_shown);
            float step = Mathf.Max(gap * Mathf.Min(1f, m_speed * Time.deltaTime), 1f);
            m_shown = Mathf.MoveTowards(m_shown, target, step);
            int shown = Mathf.RoundToInt(m_shown);
            if (shown != m_shownInt)
            {
                m_shownInt = shown;
                OnUpdate(shown);
            }

            if (shown == target)
            {
                m_changing = false;
                Pulse(1f);
                if (completeAction != null)
                    completeAction();
            }
        }

        private void Pulse(float scale)
        {
            StopPulse();
            if (m_label != null)
                m_tween = Tween.Scale(m_label, m_scaleTime).To(scale, scale).Start();
        }

        private void StopPulse()
        {
            if (m_tween != null)
            {
                m_tween.Stop();
                m_tween = null;
            }
        }
    }
}

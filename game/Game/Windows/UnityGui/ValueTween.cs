using System;

namespace Game.Windows.UnityGui
{
    // The tween Tween.Value makes: runs a float from From (default 0) to To (default 1), eased,
    // and hands each value to OnUpdate.
    public class ValueTween : global::Tween.Fluent<ValueTween>
    {
        private float m_from;
        private float m_to = 1f;
        private Action<float> m_onUpdate;

        protected ValueTween(float time, float delay) : base(time, delay) { }

        public ValueTween From(float value) { m_from = value; return this; }
        public ValueTween To(float value) { m_to = value; return this; }
        public ValueTween OnUpdate(Action<float> action) { m_onUpdate = action; return this; }

        protected override void Apply(float eased)
        {
            if (m_onUpdate != null)
                m_onUpdate(m_from + (m_to - m_from) * eased);
        }
    }
}

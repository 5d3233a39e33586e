using System;
using UnityEngine;
using UnityEngine.UI;

// Tweens of UI and sprite properties on top of Tween: the opacity of an Image, a Text or a
// SpriteRenderer, and the minimum height of a LayoutElement (dialog boxes rising). The tween's
// target is the element, so Tween.Stop(element) stops it. From and To default to the value the
// element has when the tween starts running.
public static class TweenUUI
{
    public sealed class Property : Tween.Fluent<Property>
    {
        private readonly Func<float> m_get;
        private readonly Action<float> m_set;
        private float? m_from, m_to;
        private float m_start, m_end;

        internal Property(object target, Func<float> get, Action<float> set, float time, float delay) : base(time, delay)
        {
            m_get = get;
            m_set = set;
            m_target = target;
        }

        public Property From(float value) { m_from = value; return this; }
        public Property To(float value) { m_to = value; return this; }

        protected override void Begin()
        {
            float current = m_get();
            m_start = m_from ?? current;
            m_end = m_to ?? current;
        }

        protected override void Apply(float eased)
        {
            m_set(m_start + (m_end - m_start) * eased);
        }
    }

    public static Property ImageOpacity(Image image, float time, float delay = 0f)
    {
        return GraphicOpacity(image, time, delay);
    }

    public static Property TextOpacity(Graphic text, float time, float delay = 0f)
    {
        return GraphicOpacity(text, time, delay);
    }

    public static Property SpriteRendererOpacity(SpriteRenderer renderer, float time, float delay = 0f)
    {
        return new Property(renderer, () => renderer.color.a, a =>
        {
            Color c = renderer.color;
            c.a = a;
            renderer.color = c;
        }, time, delay);
    }

    public static Property LayoutElement(LayoutElement element, float time, float delay = 0f)
    {
        return new Property(element, () => element.minHeight, h => element.minHeight = h, time, delay);
    }

    public static Tween.Base Delay(float time, Action action)
    {
        return Tween.Delay(time, action);
    }

    private static Property GraphicOpacity(Graphic graphic, float time, float delay)
    {
        return new Property(graphic, () => graphic.color.a, a =>
        {
            Color c = graphic.color;
            c.a = a;
            graphic.color = c;
        }, time, delay);
    }
}

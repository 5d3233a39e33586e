// Stand-in for the Unity engine's UI: Graphic, MaskableGraphic, Image, RawImage, Text and UnityEngine.CanvasRenderer (they keep what is set; nothing is drawn).
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    // The per-element tint the UI transitions and fades act on (multiplied with Graphic.color when drawn).
    public sealed class CanvasRenderer : Component
    {
        Color m_color = Color.white;
        public Color GetColor() { return m_color; }
        public void SetColor(Color color) { m_color = color; }
        public float GetAlpha() { return m_color.a; }
        public void SetAlpha(float alpha) { m_color.a = alpha; }
    }

    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_serializedColor = Color.white;
        [SerializeField] bool m_serializedRaycastTarget = true;
        [SerializeField] Material m_serializedMaterial;
        Coroutine m_fade;

        public virtual Color color { get { return m_serializedColor; } set { m_serializedColor = value; } }
        public virtual bool raycastTarget { get { return m_serializedRaycastTarget; } set { m_serializedRaycastTarget = value; } }
        static Material s_defaultMaterial;
        // With none set, a graphic draws with the UI's default material (one, shared).
        public virtual Material material
        {
            get { return m_serializedMaterial ? m_serializedMaterial : s_defaultMaterial ? s_defaultMaterial : (s_defaultMaterial = new Material(Shader.Find("UI/Default"))); }
            set { m_serializedMaterial = value; }
        }
        /// <summary>
        /// Null in this stub, while Unity's Graphic returns a white texture here.
        /// </summary>
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public virtual void SetNativeSize() { }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = canvasRenderer.GetColor();
            c.a = alpha;
            Fade(c, duration, ignoreTimeScale);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            if (!useAlpha) targetColor.a = canvasRenderer.GetColor().a;
            Fade(targetColor, duration, ignoreTimeScale);
        }

        // Blends the renderer tint to the target over the duration; an inactive graphic jumps there at once.
        void Fade(Color target, float duration, bool ignoreTimeScale)
        {
            if (m_fade != null) { StopCoroutine(m_fade); m_fade = null; }
            if (duration <= 0f || !gameObject.activeInHierarchy) { canvasRenderer.SetColor(target); return; }
            m_fade = StartCoroutine(FadeRoutine(canvasRenderer.GetColor(), target, duration, ignoreTimeScale));
        }

        IEnumerator FadeRoutine(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            for (float t = 0f; t < duration; )
            {
                yield return null;
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetColor(Color.Lerp(from, to, Mathf.Clamp01(t / duration)));
            }
            m_fade = null;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic, ICanvasRaycastFilter
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_serializedSprite;
        [SerializeField] Type m_serializedType = Type.Simple;
        [SerializeField] float m_serializedFillAmount = 1f;
        Sprite m_overrideSprite;

        public Sprite sprite { get { return m_serializedSprite; } set { m_serializedSprite = value; } }
        // Reads back the sprite in use: the override when one is set, else the sprite.
        public Sprite overrideSprite { get { return m_overrideSprite != null ? m_overrideSprite : m_serializedSprite; } set { m_overrideSprite = value; } }
        public Type type { get { return m_serializedType; } set { m_serializedType = value; } }
        public float fillAmount { get { return m_serializedFillAmount; } set { m_serializedFillAmount = Mathf.Clamp01(value); } }
        /// <summary>
        /// With no sprite this gives null, while Unity's Image then falls back to its material's
        /// main texture, or else to a white texture.
        /// </summary>
        public override Texture mainTexture { get { Sprite s = overrideSprite; return s != null ? s.texture : null; } }

        // Canvas units per sprite pixel, from the sprite's and the canvas's pixels-per-unit.
        public float pixelsPerUnit
        {
            get
            {
                Sprite s = overrideSprite;
                float spritePpu = s != null ? s.pixelsPerUnit : 100f;
                Canvas c = canvas;
                return spritePpu / (c != null ? c.referencePixelsPerUnit : 100f);
            }
        }

        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width / pixelsPerUnit, s.rect.height / pixelsPerUnit);
        }

        /// <summary>
        /// Always true in this stub, while Unity's Image tests the sprite's alpha at that point
        /// once alphaHitTestMinimumThreshold is above zero.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) { return true; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_serializedTexture;
        [SerializeField] Rect m_serializedUVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_serializedTexture; } set { m_serializedTexture = value; } }
        public Rect uvRect { get { return m_serializedUVRect; } set { m_serializedUVRect = value; } }
        /// <summary>
        /// A missing texture gives null here, while Unity's RawImage falls back to its material's
        /// main texture, or else to a white texture.
        /// </summary>
        public override Texture mainTexture { get { return m_serializedTexture; } }

        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_serializedTexture == null || rt == null) return;
            rt.anchorMax = rt.anchorMin;
            // The size is not rounded here, while Unity's RawImage rounds the width and height to
            // whole numbers.
            rt.sizeDelta = new Vector2(m_serializedTexture.width * m_serializedUVRect.width, m_serializedTexture.height * m_serializedUVRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_serializedText = "";
        [SerializeField] int m_serializedFontSize = 14;
        [SerializeField] bool m_serializedRichText = true;

        // Null is kept as the empty string.
        public virtual string text { get { return m_serializedText; } set { m_serializedText = value ?? ""; } }
        public int fontSize { get { return m_serializedFontSize; } set { m_serializedFontSize = value; } }
        public bool supportRichText { get { return m_serializedRichText; } set { m_serializedRichText = value; } }
    }
}

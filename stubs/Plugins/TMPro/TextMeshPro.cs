// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI, TextMeshPro and TMP_SubMesh (text and colour are kept; nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        // The alpha of the vertex colour.
        public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }

        // Regenerates the text mesh; there is no mesh here.
        public virtual void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    // The world-space text drawn by its MeshRenderer; sorting goes to that renderer.
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public int sortingOrder { get { return renderer.sortingOrder; } set { renderer.sortingOrder = value; } }
        public int sortingLayerID { get { return renderer.sortingLayerID; } set { renderer.sortingLayerID = value; } }
    }

    // A child mesh holding the glyphs of a fallback font or sprite asset, drawn by its own renderer.
    [RequireComponent(typeof(MeshRenderer))]
    public class TMP_SubMesh : MonoBehaviour
    {
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }
}

/*
 * Shows one line of dialog text in a bubble. Setting Text writes the raw string. When it holds the
 * sprite tag, CustomFormatter raises a background image and the text above other UI through their
 * own sorting canvases. It sizes and places that image over the bracketed part, measured in the
 * raw layout, and then swaps the brackets for rich-text styling. Hide plays the disappear trigger
 * that matches m_Side.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
    public class DialogBox : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI m_dialogBoxText;

        public Image _backGround;

        [SerializeField]
        Animator m_animator;

        [SerializeField]
        LayoutElement m_rootLayoutElement;

        [SerializeField]
        LayoutElement m_contentLayoutElement;

        [SerializeField]
        RectTransform m_contentRectTransform;

        [System.NonSerialized]
        public DialogSide m_Side;

        public string Text
        {
            set
            {
                // Hidden by default; CustomFormatter turns it back on only for text that contains
                // the sprite tag.
                _backGround.gameObject.SetActive(false);
                //need for ContextMenu method
                _test = value;
                m_dialogBoxText.text = value;
                CustomFormatter(value);
            }
        }
        private string _iconTag = "<sprite=0>";


        /// <summary>
        /// Opening and closing rich-text wrappers that replace "[" and "]" only after the frame has
        /// been measured.
        /// </summary>
        private string _richText = "<color=white><size=30><material=A_FuturaRoundDemiOutLine><b>";
        private string _richText2 = "</color></size></material></b>";


        string _test = string.Empty;

        public Animator Animator
        {
            get
            {
                return m_animator;
            }
        }

        public RectTransform ContentRectTransform
        {
            get
            {
                return m_contentRectTransform;
            }
        }

        public LayoutElement RootLayoutElement
        {
            get
            {
                return m_rootLayoutElement;
            }
        }

        public LayoutElement ContentLayoutElement
        {
            get
            {
                return m_contentLayoutElement;
            }
        }

        public enum DialogSide
        {
            Left,
            Right
        }

        void CustomFormatter(string text)
        {
            if (text.IndexOf(_iconTag, System.StringComparison.Ordinal) != -1)
            {
                _backGround.gameObject.SetActive(true);
                // An existing Canvas is reused, so setting such text again adds no extra Canvas
                // components.
                Canvas firstCanvas = _backGround.gameObject.GetComponent<Canvas>();
                if (firstCanvas == null)
                    firstCanvas = _backGround.gameObject.AddComponent<Canvas>();
                // Override sorting with order 1 for the frame and 2 for the text draws the text
                // above its frame.
                firstCanvas.overrideSorting = true;
                firstCanvas.sortingLayerID = 4;
                firstCanvas.sortingOrder = 1;

                Canvas secondCanvas = m_dialogBoxText.gameObject.GetComponent<Canvas>();
                if (secondCanvas == null)
                    secondCanvas = m_dialogBoxText.gameObject.AddComponent<Canvas>();
                secondCanvas.overrideSorting = true;
                secondCanvas.sortingLayerID = 4;
                secondCanvas.sortingOrder = 2;

                // Indices come from the raw string, before the brackets are expanded, and only the
                // first of each bracket is found.
                int indexEnd = text.IndexOf("]");
                int indexStart = text.IndexOf("[");
                text = text.Replace("]", _richText2);
                text = text.Replace("[", _richText);

                // Rebuilds the mesh for the raw text still assigned, so the measurements below
                // match those indices.
                m_dialogBoxText.ForceMeshUpdate();

                RectTransform _horizontalFrame = _backGround.GetComponent<RectTransform>();

                // For "A [<sprite=0>B]", indexStart is 2 and indexEnd is 14, so the length passed
                // is 14 - 10 + 1 = 5.
                float width1 = Misc.GetWordSize(m_dialogBoxText, indexStart, indexEnd - _iconTag.Length + 1);
                _horizontalFrame.sizeDelta = new Vector2(width1, _horizontalFrame.rect.height);

                Vector3 position1 = Misc.GetLetterPosition(m_dialogBoxText, indexStart);

                int upIndex = Misc.FindNextCharIndex(m_dialogBoxText, indexStart);
                Vector3 position2 = Misc.GetLetterPosition(m_dialogBoxText, upIndex);

                // The frame is placed by its center: half its width to the right of the "["
                // letter, at the y of the letter at the index FindNextCharIndex returns.
                _horizontalFrame.anchoredPosition = new Vector2(position1.x + _horizontalFrame.rect.width / 2f, position2.y);
                // The styled text is assigned only after measuring, so the frame follows the
                // unstyled layout.
                m_dialogBoxText.text = text;
            }
        }

        //only work in editor
        [ContextMenu("text")]
        public void Test()
        {
            m_dialogBoxText.text = _test;
            CustomFormatter(_test);
        }

        public void Hide()
        {
            // m_Side is not serialized and starts as Left, so a right-hand box needs it set before
            // Hide.
            switch (m_Side)
            {
                case DialogSide.Left:
                    m_animator.SetTrigger("LeftCharDisappear");
                    break;
                case DialogSide.Right:
                    m_animator.SetTrigger("RightCharDisappear");
                    break;
            }
        }
    }
}

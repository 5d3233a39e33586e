/*
 * Pages a horizontal scroll view and keeps a row of indicator dots in step with it. AddPage
 * registers each page together with a dot, and clicking the dot opens that page. OpenPage tweens
 * the content's anchored x to the chosen page with sine easing, taking a fixed time for each page
 * crossed, and blocks the Update poll while it runs. The rest of the time, Update samples the
 * scroll position about every tenth of a second and selects the dot of the nearest page. Awake
 * must read the grid cell width before Update divides by it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Game.Windows.UnityGui
{
    public class ContentPaging : MonoBehaviour
    {
        [SerializeField] private ScrollRect          m_Scroll;
        [SerializeField] private RectTransform       m_ScrollContentToHandle;
        [SerializeField] private ContentPagingDot    m_DotPrefab;
        [SerializeField] private Transform           m_DotsContent;
        [SerializeField] private float               m_OnePageScrollingTime = 0.2f;

        private readonly List<ContentPagingDot> m_Dots = new List<ContentPagingDot>();
        private readonly List<GameObject>        m_Pages = new List<GameObject>();
        
        /// <summary>
        /// Width of one page, taken from the GridLayoutGroup cell size. It is the divisor that
        /// turns a scroll offset into a page index.
        /// </summary>
        private float m_PageWidth;
        private float m_Time;
        private int   m_SelectedPageNumber;
        private bool  m_IsOpeningPage;

        private void Awake()
        {
            var scrollContentRect = m_ScrollContentToHandle.GetComponent<GridLayoutGroup>();
            m_PageWidth = scrollContentRect.cellSize.x;
        }

        private void Update()
        {
            m_Time += Time.deltaTime;
            if (!m_IsOpeningPage && m_Time > 0.1f)
            {
                m_Time = 0;
                var anchoredPositionX = m_ScrollContentToHandle.anchoredPosition.x;
                // Content moves left, so x is negative. With a cell width of 400 and x = -620, 620
                // / 400 = 1.55, which rounds to page 2. The upper clamp is the dot count, one past
                // the last index, and at that value SetSelected lights no dot.
                var pageNumber        = Mathf.Clamp(Mathf.RoundToInt(Mathf.Abs(anchoredPositionX) / m_PageWidth), 0, m_Dots.Count);
                SetSelected(pageNumber);
            }
        }

        public void AddPage(GameObject newPage)
        {
            m_Pages.Add(newPage);
            var newDot = Instantiate(m_DotPrefab, m_DotsContent);
            // The lambda captures this dot, so its index is looked up at click time rather than
            // stored.
            newDot.m_Button.NotFsmAction = () => { OnDotClicked( newDot ); };
            m_Dots.Add(newDot);
        }

        private void OnDotClicked(ContentPagingDot clickedDot)
        {
            var dotNumber        = m_Dots.IndexOf(clickedDot);
            OpenPage(dotNumber);
        }

        public float OpenPage(int pageToOpenNumber)
        {
            // Number of pages crossed, worked out before SetSelected overwrites the current page.
            // For example, going from page 1 to page 4 crosses 3 pages, so the tween lasts 3 ×
            // m_OnePageScrollingTime, and reopening the current page takes 0.
            var pagesNumber = Mathf.Abs(m_SelectedPageNumber - pageToOpenNumber);
            SetSelected(pageToOpenNumber);
            GameObject page = m_Pages[pageToOpenNumber];
            m_IsOpeningPage = true;
            // Stopping the tagged tween first keeps an earlier transition from competing with this
            // one over the anchored position.
            Tween.Stop("Paging");
            var startScrollPosition    = m_ScrollContentToHandle.anchoredPosition.x;
            // Subtracts half the page width from the page's local x and negates the result, giving
            // the content offset that brings that point to the content origin.
            var positionToScrollTo     = -(page.transform.localPosition.x - page.GetComponent<RectTransform>().sizeDelta.x * 0.5f);
            var pageTransitionDuration = m_OnePageScrollingTime * pagesNumber;

            Tween.Value(pageTransitionDuration, 0.0f)
                 .OnUpdate(v =>
                           {
                               // (sin(-π/2 + vπ) + 1) / 2 maps v = 0, 0.5 and 1 to 0, 0.5 and 1,
                               // moving slowly at both ends and fastest in the middle.
                               var correctedValue                 = (Mathf.Sin(-Mathf.PI * 0.5f + v * Mathf.PI) + 1.0f) * 0.5f; //use easing
                               var newAnchoredPositionX           = Mathf.Lerp(startScrollPosition, positionToScrollTo, correctedValue);
                               m_ScrollContentToHandle.anchoredPosition = new Vector2(newAnchoredPositionX, m_ScrollContentToHandle.anchoredPosition.y);
                           })
                 .OnFinal(() => { m_IsOpeningPage = false; })
                 .Tags("Paging")
                 .Start();
            // Returned so that callers can wait until the scroll has finished.
            return pageTransitionDuration;
        }
        
        public void SetSelected(int number)
        {
            m_SelectedPageNumber = number;
            for (int i = 0; i < m_Dots.Count; i++)
            {
                m_Dots[i].m_SelectedSprite.gameObject.SetActive(number == i);
            }
        }

        /// <summary>
        /// Destroys the page objects given to AddPage as well as the dots, then empties both lists
        /// so page indices start again at zero.
        /// </summary>
        public void Clear()
        {
            foreach (var dot in m_Dots)
            {
                Destroy(dot.gameObject);
            }
            foreach (var page in m_Pages)
            {
                Destroy(page);
            }
            m_Pages.Clear();
            m_Dots.Clear();
        }
        
        public IEnumerator ScrollContentToItem(GameObject itemToScroll, System.Action onComplete)
        {
            // Needs the item to sit directly under a page object whose sibling index matches that
            // page's position in m_Pages.
            GameObject page = itemToScroll.transform.parent.gameObject;
            var scrollTime = OpenPage(page.transform.GetSiblingIndex());
            // Waits for the duration OpenPage reports, so onComplete runs only after the scroll
            // has ended.
            yield return new WaitForSeconds(scrollTime);

            onComplete?.Invoke();
        }
    }
    
    /// <summary>
    /// Fields that a dot prefab exposes: the button AddPage wires up, and the sprite SetSelected
    /// shows for the current page.
    /// </summary>
    public class ContentPagingDot : MonoBehaviour
    {
        public UnityUISimpleButton m_Button;
        public Image m_SelectedSprite;
    }
}

/*
 * Turns a darkness part into a quest object with a star popup that shows done/total levels.
 * Reading PopupQuestTouchInstance creates the popup under the part's huds container the first
 * time, and Awake does this and then hides it. Quest code calls PrepareQuestTouchActivation to
 * store a callback and progress. Unless the game state is alien, Update shows the popup once the
 * special citizens controller stops playing. SetupQuestCallback attaches the callback but keeps
 * the popup hidden. Both clear the pending flags, so each request is used once.
 */
using UnityEngine;

namespace Map
{
    [RequireComponent(typeof(DarknessPart))]
    public class DarknessPartQuest : MonoBehaviour, Quests.IQuestObject
    {
        DarknessPart m_DarknessPart;
        public bool m_UseCustomBubblePosition;

        /// <summary>
        /// These are offsets from the huds container in local units; LateUpdate divides them by the
        /// zoom scale.
        /// </summary>
        [SerializeField] float m_PopupsXDelta = -0.4f;
        [SerializeField] float m_PopupsYDelta = 0.2f;

        private global::Map.Minions.PopupQuestTouch m_PopupQuestTouchInstance = null;

        bool m_ActivateQuestInProgressTouch = false;
        bool m_ActivateQuestCompleteTouch = false;
        bool m_IsDesireMuted = false;
        int m_LevelsDone = 0;
        int m_LevelsTotal = 0;

        System.Action m_QuestCallback;
        Map m_MapInstance;

        /// <summary>
        /// Stays at -1 until SetPopupQuestLayer is called.
        /// </summary>
        int m_PopupQuestLayer = -1;

        public DarknessPart DarknessPart { get { return m_DarknessPart; } }
        public global::Map.Minions.PopupQuestTouch PopupQuestTouchInstance
        {
            get
            {
                if (m_PopupQuestTouchInstance == null)
                {
                    if (DarknessPart.hudsTransform == null)
                        DarknessPart.CreateHudsContainer();

                    m_PopupQuestTouchInstance = Instantiate<global::Map.Minions.PopupQuestTouch>(global::Map.Minions.SpecialCitizensController.Instance.m_PopupQuestTouchPrefab, DarknessPart.hudsTransform);
                    m_PopupQuestTouchInstance.m_LevelsCount.GetComponent<MeshRenderer>().sortingLayerName = "Buildings";
                    m_PopupQuestTouchInstance.m_PopupVisible.SetType(uGui.FollowButtonLogic.FollowingButtonType.Star);

                    SetInitialPosition();
                }

                return m_PopupQuestTouchInstance;
            }
        }
        public Transform ObjectTransform { get { return transform; } }
        public int PopupQuestLayer { get { return m_PopupQuestLayer; } }

        protected void Awake()
        {
            m_DarknessPart = GetComponent<DarknessPart>();
            m_MapInstance = Map.Instance;
            // Reading the property here builds the popup at startup, so it exists, hidden, before
            // any quest activation.
            PopupQuestTouchInstance.Hide();
        }

        private void Update()
        {
            if(!Game.State.current.isAlien)
            {
                if (m_ActivateQuestInProgressTouch || m_ActivateQuestCompleteTouch)
                {
                    if (!global::Map.Minions.SpecialCitizensController.Instance.IsPlaying)
                    {
                        if (m_ActivateQuestInProgressTouch || m_ActivateQuestCompleteTouch)
                            ActivateQuestTouch();
                    }
                }
            }
        }
		private void LateUpdate()
        {
            if (!Game.State.current.isAlien)
            {
                if (DarknessPart.hudsTransform != null && PopupQuestTouchInstance.gameObject.activeInHierarchy)
                {
                    DarknessPart.hudsTransform.localScale = m_MapInstance.mapPanZoom.GetObjectsScale();
                    // Dividing by the container scale keeps the world-space offset fixed: -0.4 at
                    // scale 0.5 becomes -0.8 local units.
                    PopupQuestTouchInstance.SetShiftDelta(m_PopupsXDelta / DarknessPart.hudsTransform.localScale.x, (m_PopupsYDelta / DarknessPart.hudsTransform.localScale.y));
                }
            }
        }

        private void SetInitialPosition()
        {
            // The vertical offset is the absolute difference between half the popup's world y and
            // the top of its collider. For example, y 4 and a top of 3 give |2 - 3| = 1. A custom
            // bubble position replaces this with the serialized deltas.
            float targetVerticalBorder = PopupQuestTouchInstance.GetComponent<BoxCollider2D>().bounds.max.y;
            float heightShift = 0;
            float halfHeight = PopupQuestTouchInstance.transform.position.y / 2;

            heightShift = Mathf.Abs(halfHeight) - Mathf.Abs(targetVerticalBorder);
            PopupQuestTouchInstance.transform.localPosition = new Vector3(m_PopupsXDelta, Mathf.Abs(heightShift), 0);

            if (m_UseCustomBubblePosition)
                PopupQuestTouchInstance.transform.localPosition = new Vector3(m_PopupsXDelta, m_PopupsYDelta, 0);
        }

        public void SetupQuestCallback()
        {
            if (!m_ActivateQuestInProgressTouch && !m_ActivateQuestCompleteTouch)
                return;

            PopupQuestTouchInstance.SetCallback(m_QuestCallback);
            PopupQuestTouchInstance.Hide();

            m_ActivateQuestInProgressTouch = false;
            m_ActivateQuestCompleteTouch = false;
            m_QuestCallback = null;
        }

        public void PrepareQuestTouchActivation(System.Action callback, bool isQuestComplete, int doneLevels, int totalLevels)
        {
            // Exactly one of the two flags is set, chosen by isQuestComplete.
            m_ActivateQuestInProgressTouch = !isQuestComplete;
            m_ActivateQuestCompleteTouch = isQuestComplete;
            m_LevelsDone = doneLevels;
            m_LevelsTotal = totalLevels;
            m_QuestCallback = callback;
        }

        private void ActivateQuestTouch()
        {
            PopupQuestTouchInstance.SetCallback(m_QuestCallback);
            PopupQuestTouchInstance.Show();
            // Particles play only when every level is done, e.g. 5/5 but not 4/5.
            PopupQuestTouchInstance.m_PopupVisible.SetShowParticles(m_LevelsDone == m_LevelsTotal);
            PopupQuestTouchInstance.m_StarSprite.gameObject.SetActive(true);
            PopupQuestTouchInstance.m_LevelsCount.text = string.Format("{0}/{1}", m_LevelsDone, m_LevelsTotal);

            m_ActivateQuestInProgressTouch = false;
            m_ActivateQuestCompleteTouch = false;
            m_QuestCallback = null;
        }

        public void SetPopupQuestLayer(int layer)
        {
            m_PopupQuestLayer = layer;

            for (int i = 0; i < PopupQuestTouchInstance.m_CloudAnimationGO.Length; i++)
            {
                var srpites = PopupQuestTouchInstance.m_CloudAnimationGO[i].transform.GetComponentsInChildren<tk2dSprite>();
                foreach (var sprite in srpites)
                    sprite.SortingOrder = m_PopupQuestLayer;
            }

            // The star and the level counter draw one layer above the cloud sprites.
            PopupQuestTouchInstance.m_StarSprite.sortingOrder = m_PopupQuestLayer + 1;
            PopupQuestTouchInstance.m_LevelsCount.sortingOrder = layer + 1;
        }

        public Vector2 GetCellPosition()
        {
            // Returns the container's world position plus the unscaled deltas; hudsTransform must
            // already exist, which Awake ensures through the popup property.
            return new Vector2(DarknessPart.hudsTransform.position.x + m_PopupsXDelta, DarknessPart.hudsTransform.position.y + m_PopupsYDelta);
        }
    }
}

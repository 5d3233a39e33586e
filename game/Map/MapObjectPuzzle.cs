/*
 * Shows a puzzle-touch popup over a building, inside the building's HUD container, which is
 * created when missing. The popup is made lazily by PopupPuzzleTouchInstance and starts hidden.
 * PreparePuzzleTouchActivation stores a callback and sets a flag, and Update shows the popup once
 * SpecialCitizensController stops playing. If SetupPuzzleCallback runs first, it hands the
 * callback to the hidden popup and clears the flag instead. LateUpdate keeps the container at the
 * pan-zoom scale.
 */
namespace Map
{
    using global::Map.Minions;
    using System;
    using UnityEngine;

    public class MapObjectPuzzle : MonoBehaviour
    {
        public MapObject m_Building;
        [SerializeField]
        private float m_PopupsXDelta = -0.38f;
        [SerializeField]
        private float m_PopupsYDelta = -0.63f;
        private PopupPuzzleTouch m_PopupPuzzleTouchInstance;
        [NonSerialized]
        public Transform m_PopupsTransform;
        private bool m_ActivatePuzzleCompleteTouch;
        private Action m_PuzzleCallback;
        /// <summary>
        /// Stays -1 until SetPopupPuzzleLayer is called.
        /// </summary>
        private int m_PopupPuzzleLayer = -1;
        private Map m_MapInstance;

        /// <summary>
        /// Repositions the HUDs first so the container position is current, then adds the popup
        /// offsets.
        /// </summary>
        public UnityEngine.Vector2 GetCellPosition()
        {
            if (m_Building.hudsTransform == null)
            {
                CreateHudsContainer();
            }
            MapObjectHUD.Base.RepositionHUDs(this.m_Building);
            return new UnityEngine.Vector2(m_Building.hudsTransform.position.x + m_PopupsXDelta, m_Building.hudsTransform.position.y + m_PopupsYDelta);
        }

        private void LateUpdate()
        {
            // The hudsTransform check comes first and short-circuits; reading
            // PopupPuzzleTouchInstance creates the popup if needed. The offsets are divided by the
            // container scale so the world offset stays constant: -0.38 at scale 0.5 gives -0.76.
            if ((m_Building.hudsTransform != null) && PopupPuzzleTouchInstance.gameObject.activeInHierarchy)
            {
                m_Building.hudsTransform.localScale = m_MapInstance.mapPanZoom.GetObjectsScale();
                PopupPuzzleTouchInstance.SetShiftDelta(m_PopupsXDelta / m_Building.hudsTransform.localScale.x, m_PopupsYDelta / m_Building.hudsTransform.localScale.y);
            }
        }
        
        private void CreateHudsContainer()
        {
            // The container is a child of this object but is stored on the building, so the
            // building's HUD code shares it.
            this.m_Building.hudsTransform = new GameObject("huds").transform;
            this.m_Building.hudsTransform.SetParent(base.transform);
            this.m_Building.hudsTransform.localScale = Singleton<Map>.Instance.mapPanZoom.GetObjectsScale();
        }

        /// <summary>
        /// Acts only when an activation is pending; clearing the flag stops Update from showing the
        /// popup.
        /// </summary>
        public void SetupPuzzleCallback()
        {
            if (m_ActivatePuzzleCompleteTouch)
            {
                PopupPuzzleTouchInstance.SetCallback(m_PuzzleCallback);
                PopupPuzzleTouchInstance.Hide();
                m_ActivatePuzzleCompleteTouch = false;
                m_PuzzleCallback = null;
            }
        }

        public void PreparePuzzleTouchActivation(Action callback)
        {
            m_ActivatePuzzleCompleteTouch = true;
            m_PuzzleCallback = callback;
        }

        /// <summary>
        /// Clears the pending state at the end, so each PreparePuzzleTouchActivation shows the
        /// popup once.
        /// </summary>
        private void ActivatePuzzleTouch()
        {
            PopupPuzzleTouch popupPuzzleTouchInstance = this.PopupPuzzleTouchInstance;
            popupPuzzleTouchInstance.SetCallback(m_PuzzleCallback);
            popupPuzzleTouchInstance.Show();
            popupPuzzleTouchInstance.m_PopupVisible.SetShowParticles(true);
            popupPuzzleTouchInstance.m_StarSprite.gameObject.SetActive(true);
            popupPuzzleTouchInstance.m_CheckSprite.gameObject.SetActive(true);
            MapObjectHUD.Base.RepositionHUDs(m_Building);
            m_ActivatePuzzleCompleteTouch = false;
            m_PuzzleCallback = null;
        }

        protected void Awake()
        {
            // Cached for LateUpdate.
            m_MapInstance = Singleton<Map>.Instance;
        }

        public void SetPopupPuzzleLayer(int layer)
        {
            m_PopupPuzzleLayer = layer;
            for (int i = 0; i < PopupPuzzleTouchInstance.m_CloudAnimationGO.Length; i++)
            {
                tk2dBaseSprite[] componentsInChildren = PopupPuzzleTouchInstance.m_CloudAnimationGO[i].transform.GetComponentsInChildren<tk2dSprite>();
                foreach (tk2dSprite sprite in componentsInChildren)
                {
                    sprite.SortingOrder = m_PopupPuzzleLayer;
                }
            }
            // The star and the check draw one order above the cloud sprites.
            PopupPuzzleTouchInstance.m_StarSprite.sortingOrder = m_PopupPuzzleLayer + 1;
            PopupPuzzleTouchInstance.m_CheckSprite.sortingOrder = m_PopupPuzzleLayer + 1;
        }

        public PopupPuzzleTouch PopupPuzzleTouchInstance
        {
            get
            {
                if(m_PopupPuzzleTouchInstance == null)
                {
                    if (m_Building.hudsTransform == null)
                    {
                        CreateHudsContainer();
                    }
                    m_PopupPuzzleTouchInstance = Instantiate<PopupPuzzleTouch>(Singleton<SpecialCitizensController>.Instance.m_PopupPuzzleTouchPrefab, m_Building.hudsTransform);
                    m_PopupPuzzleTouchInstance.SetShiftDelta(m_PopupsXDelta, m_PopupsYDelta);
                    m_PopupPuzzleTouchInstance.m_PopupVisible.SetType(uGui.FollowButtonLogic.FollowingButtonType.Puzzle);
                    m_PopupPuzzleTouchInstance.Hide();
                }
                return m_PopupPuzzleTouchInstance;
            }
        }

        public Transform ObjectTransform
        {
            get
            {
                return this.transform;
            }
        }

        public int PopupPuzzleLayer
        {
            get
            {
                return this.m_PopupPuzzleLayer;
            }
        }

        private void Update()
        {
            // Holds the pending activation while the special-citizens controller is playing.
            if (m_ActivatePuzzleCompleteTouch && !Singleton<SpecialCitizensController>.Instance.IsPlaying)
            {
                ActivatePuzzleTouch();
            }
        }
    }
}

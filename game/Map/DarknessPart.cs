/*
 * A single region of map darkness: a tk2d sprite whose alpha is tweened between a dark level
 * (100/255), a faint info-mode level (30/255) and zero. Show and Hide fade it fully in or out and
 * track m_IsShown, so repeated calls do nothing. TemporaryHide and ShowFromTemporaryHide switch
 * between dark and faint while Darkness selects a location. They add a title and hide any quest
 * popup, then remove the title and restore the popup. Titles and popups sit under a lazily created
 * huds child at the part's camera cell.
 */
using UnityEngine;

namespace Map
{
    public class DarknessPart : MonoBehaviour
    {
        public int m_PartId;
        public tk2dSprite m_Sprite;
        [SerializeField] Vector2 m_IconShiftPosition = Vector2.zero;
        [SerializeField] float m_IconScale = 1f;
        [SerializeField] string m_IconName;

        [Header("Coordinates of cell to move camera to")]
        public int m_CameraPointX;
        public int m_CameraPointY;

        public string IconName { get { return m_IconName; } }
        public Vector2 IconShiftPosition { get { return m_IconShiftPosition; } }
        public float IconScale { get { return m_IconScale; } }

        private LocationTitle m_Title;
        /// <summary>
        /// Created on demand by CreateHudsContainer; this class and DarknessPartQuest check it for
        /// null before use.
        /// </summary>
        [System.NonSerialized] public Transform hudsTransform;
        private Map m_Map;
        public Map MapInstance
        {
            get
            {
                if (m_Map == null) m_Map = Map.Instance;
                return m_Map;
            }
        }

        private bool m_IsShown = true;
        private const float m_AnimationTime = 0.7f;
        private const float m_DarkAlpha = 100f / 255f;
        private const float m_TemporaryShowAlpha = 30f / 255f;
        bool m_IsInInfoMode = false;
        bool _wasPopupHidden = false;

        public string DesignName
        {
            get
            {
                // Integer division maps the id to a two-digit index: id 35 gives 35/10 - 2 = 1, so
                // loc01.
                string id = (m_PartId / 10 - 2).ToString("D2");
                string locationDesignName = "loc" + id;

                return locationDesignName;
            }
        }

        public string NameTerm
        {
            get
            {
                string nameTerm = DesignName + "_name";
                return nameTerm;
            }
        }

        public string DescriptionTerm
        {
            get
            {
                string descriptionTerm = DesignName + "_description";
                return descriptionTerm;
            }
        }

        private void LateUpdate()
        {
            // While a title exists, the HUD scale follows the map zoom each frame.
            if (m_Title != null)
                hudsTransform.localScale = MapInstance.mapPanZoom.GetObjectsScale();
        }

        public void Show()
        {
            if (!m_IsShown)
            {
                // The object is activated when the fade-in starts, so the sprite is visible while
                // its alpha rises.
                Tween.Value(m_AnimationTime, 0).From(0).To(m_DarkAlpha).OnUpdate((val) => tk2dTools.SetAlpha(m_Sprite, val))
                        .OnStart(() => { gameObject.SetActive(true); })
                        .Start();
                m_IsShown = true;
            }
        }

        public void OnTouch()
        {
            // Clicks are ignored in info mode and while this component is disabled.
            if (!m_IsInInfoMode && enabled)
                Quests.GameQuestsSingleton.Instance.GameLocationsManager.Darkness.OnDarknessPartClick(this);
        }

        public void Hide()
        {
            if (m_IsShown)
            {
                // The object is deactivated only after the fade-out has finished.
                Tween.Value(m_AnimationTime, 0).From(m_DarkAlpha).To(0).OnUpdate((val) => tk2dTools.SetAlpha(m_Sprite, val))
                    .OnComplete(() => { gameObject.SetActive(false); })
                    .Start();
                m_IsShown = false;
            }
        }

        public void TemporaryHide()
        {
            // Info mode begins when this tween starts and blocks OnTouch until the
            // ShowFromTemporaryHide tween completes.
            Tween.Value(m_AnimationTime, 0).From(m_DarkAlpha).To(m_TemporaryShowAlpha).OnUpdate((val) => tk2dTools.SetAlpha(m_Sprite, val))
                .OnStart(() => { m_IsInInfoMode = true; })
                .Start();
            CreateTitle();
            HidePopup();
        }

        public void ShowFromTemporaryHide()
        {
            Tween.Value(m_AnimationTime, 0).From(m_TemporaryShowAlpha).To(m_DarkAlpha).OnUpdate((val) => tk2dTools.SetAlpha(m_Sprite, val))
                .OnComplete(() => { m_IsInInfoMode = false; })
                .Start();
            RemoveTitle();
            ShowPopup();
        }

        private void HidePopup()
        {
            var component = GetComponent<DarknessPartQuest>();
            if (component == null)
                return;

            global::Map.Minions.PopupQuestTouch popup = component.PopupQuestTouchInstance;

            if (popup == null)
                return;

            // Remembers whether the popup was active, so ShowPopup restores only a popup that was
            // visible before.
            _wasPopupHidden = popup.gameObject.activeSelf;
            popup.Hide();
        }

        private void ShowPopup()
        {
            if (!_wasPopupHidden)
                return;

            var component = GetComponent<DarknessPartQuest>();
            if (component == null)
                return;

            global::Map.Minions.PopupQuestTouch popup = component.PopupQuestTouchInstance;
            if (popup == null)
                return;

            popup.Show();
        }

        public LocationTitle CreateTitle()
        {
            if (hudsTransform == null)
                CreateHudsContainer();

            if (m_Title == null)
            {
                LocationTitle prefab = Quests.GameQuestsSingleton.Instance.GameLocationsManager.Darkness.m_LocationTitlePrefab;
                // The prefab comes from the Darkness instance reached through the locations
                // manager.
                m_Title = NGUIUtils.Instantiate<LocationTitle>(hudsTransform, prefab, Vector3.zero);
                m_Title.Init(NameTerm);
            }

            return m_Title;
        }

        public void RemoveTitle()
        {
            if (m_Title != null)
            {
                Destroy(m_Title.gameObject);
                m_Title = null;
            }
        }

        public void CreateHudsContainer()
        {
            hudsTransform = new GameObject("huds").transform;
            hudsTransform.SetParent(this.transform);
            hudsTransform.localScale = Vector3.one;
            // Placed at the world position of the camera cell, so titles and popups appear over
            // the location's focus point.
            hudsTransform.position = MapInstance.Cell2WorldPosition(m_CameraPointX, m_CameraPointY);
            hudsTransform.localScale = Map.Instance.mapPanZoom.GetObjectsScale();
        }
    }
}

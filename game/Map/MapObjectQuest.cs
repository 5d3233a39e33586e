/*
 * Places a quest popup over a map building and shows it once the game is ready.
 * PrepareQuestTouchActivation stores a pending request made of a callback, a completion flag and
 * level counts. Update then waits until the SpecialCitizensController singleton is not playing and
 * calls ActivateQuestTouch, which shows the popup and clears the request. SetupQuestCallback
 * consumes the same pending request but only hands the callback to the popup and keeps it hidden.
 * The popup and the building's huds container are created on first use and kept in step with the
 * map zoom in LateUpdate.
 */
using Map.Minions;
using System;
using UnityEngine;
using uGui;
using Quests;

namespace Map
{
	public class MapObjectQuest : MonoBehaviour, IQuestObject
	{
		public MapObject m_Building;

		[SerializeField] private float m_PopupsXDelta = -0.38f;
		[SerializeField] private float m_PopupsYDelta = -0.63f;

		private PopupQuestTouch m_PopupQuestTouchInstance = null;

		/// <summary>
		/// On first access this creates the popup under the building's huds container, making that
		/// container first if needed, then sets its offset, sorting layer and star type and hides
		/// it; later reads return the same instance until it is destroyed.
		/// </summary>
		public PopupQuestTouch PopupQuestTouchInstance
		{
			get
			{
				if (m_PopupQuestTouchInstance == null)
				{
					if (m_Building.hudsTransform == null)
						CreateHudsContainer();

					m_PopupQuestTouchInstance = Instantiate(Singleton<SpecialCitizensController>.Instance.m_PopupQuestTouchPrefab, m_Building.hudsTransform);
					m_PopupQuestTouchInstance.SetShiftDelta(m_PopupsXDelta, m_PopupsYDelta);
					m_PopupQuestTouchInstance.m_LevelsCount.GetComponent<MeshRenderer>().sortingLayerName = "Buildings";
					m_PopupQuestTouchInstance.m_PopupVisible.SetType(FollowButtonLogic.FollowingButtonType.Star);
					m_PopupQuestTouchInstance.Hide();
				}

				return m_PopupQuestTouchInstance;
			}
		}

		public Transform ObjectTransform { get { return this.transform; } }
		[NonSerialized] public Transform m_PopupsTransform;

		public int PopupQuestLayer { get { return m_PopupQuestLayer; } }
		private int m_PopupQuestLayer = -1;

		/// <summary>
		/// Pending-request state is written by PrepareQuestTouchActivation and cleared by
		/// ActivateQuestTouch or SetupQuestCallback; at most one of the two flags is true at a
		/// time.
		/// </summary>
		private bool m_ActivateQuestInProgressTouch;
		private bool m_ActivateQuestCompleteTouch;
		private bool m_IsDesireMuted;
		private int m_LevelsDone;
		private int m_LevelsTotal;
		private Action m_QuestCallback;
		private Map m_MapInstance;

		protected void Awake()
		{
			m_MapInstance = Singleton<Map>.Instance;
		}

		void Update()
		{
			if (m_ActivateQuestInProgressTouch || m_ActivateQuestCompleteTouch)
			{
				// The request stays pending across frames while the controller is playing and is
				// shown on the first frame it is not.
				if (!Singleton<SpecialCitizensController>.Instance.IsPlaying)
				{
					if (m_ActivateQuestInProgressTouch || m_ActivateQuestCompleteTouch)
						ActivateQuestTouch();
				}
			}
		}

		private void LateUpdate()
		{
			// Reading PopupQuestTouchInstance here creates the popup if the container exists but
			// the popup does not. The container follows the map's object scale, and the offsets
			// are divided by that scale: a scale of 0.5 turns -0.38 into -0.76.
			if (Game.State.current.isAlien == false && m_Building.hudsTransform != null && PopupQuestTouchInstance.gameObject.activeInHierarchy)
			{
				m_Building.hudsTransform.localScale = m_MapInstance.mapPanZoom.GetObjectsScale();
				PopupQuestTouchInstance.SetShiftDelta(m_PopupsXDelta / m_Building.hudsTransform.localScale.x, m_PopupsYDelta / m_Building.hudsTransform.localScale.y);
			}
		}

		void CreateHudsContainer()
		{
			// The container is parented to this object and starts at the current map object scale,
			// so a popup made before the first LateUpdate already matches the zoom.
			m_Building.hudsTransform = new GameObject("huds").transform;
			m_Building.hudsTransform.SetParent(transform);
			m_Building.hudsTransform.localScale = Singleton<Map>.Instance.mapPanZoom.GetObjectsScale();
		}

		public void SetupQuestCallback()
		{
			// Without a pending request this does nothing. Otherwise the callback is attached, the
			// popup stays hidden, and the request is dropped so Update will not show it later.
			if (!m_ActivateQuestInProgressTouch && !m_ActivateQuestCompleteTouch)
			{
				return;
			}

			PopupQuestTouchInstance.SetCallback(m_QuestCallback);
			PopupQuestTouchInstance.Hide();

			m_ActivateQuestInProgressTouch = false;
			m_ActivateQuestCompleteTouch = false;
			m_QuestCallback = null;
		}

		public void PrepareQuestTouchActivation(Action callback, bool isQuestComplete, int doneLevels, int totalLevels)
		{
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
			// Particles play only when every level is done, so 3/3 shows them and 2/3 does not;
			// the label reads done/total.
			PopupQuestTouchInstance.m_PopupVisible.SetShowParticles(m_LevelsDone == m_LevelsTotal);
			PopupQuestTouchInstance.m_StarSprite.gameObject.SetActive(true);
			PopupQuestTouchInstance.m_LevelsCount.text = string.Format("{0}/{1}", m_LevelsDone, m_LevelsTotal);

			MapObjectHUD.Base.RepositionHUDs(m_Building);

			m_ActivateQuestInProgressTouch = false;
			m_ActivateQuestCompleteTouch = false;
			m_QuestCallback = null;
		}

		/// <summary>
		/// The cloud sprites take the given sorting order, while the star and the level label take
		/// one higher so they draw above the clouds; the layer is also kept for PopupQuestLayer.
		/// </summary>
		public void SetPopupQuestLayer(int layer)
		{
			m_PopupQuestLayer = layer;

			for (int i = 0; i < PopupQuestTouchInstance.m_CloudAnimationGO.Length; ++i)
			{
				var childSprites = PopupQuestTouchInstance.m_CloudAnimationGO[i].transform.GetComponentsInChildren<tk2dSprite>();
				foreach (var childSprite in childSprites)
				{
					childSprite.SortingOrder = m_PopupQuestLayer;
				}
			}

			PopupQuestTouchInstance.m_StarSprite.sortingOrder = m_PopupQuestLayer + 1;
			PopupQuestTouchInstance.m_LevelsCount.sortingOrder = layer + 1;
		}

		/// <summary>
		/// Makes sure the container exists and the HUDs are laid out, then returns the container's
		/// world position plus the unscaled popup offsets.
		/// </summary>
		public Vector2 GetCellPosition()
		{
			if (m_Building.hudsTransform == null)
				CreateHudsContainer();

			MapObjectHUD.Base.RepositionHUDs(m_Building);
			return new Vector2(m_Building.hudsTransform.position.x + m_PopupsXDelta, m_Building.hudsTransform.position.y + m_PopupsYDelta);
		}
	}
}

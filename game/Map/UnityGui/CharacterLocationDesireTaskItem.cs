/*
 * One task row in a character's location-wish window. It shows a building icon, progress summed
 * over a group of buildings, and a button that hides the window and zooms the map to an unrepaired
 * building of that group. Init must run first, because it sets the description, window, rect and
 * height that the other methods use. A caller can pass GetShownPartSize into ScaleIconOnMovement
 * and use SetIconAlpha to shrink or fade the icon as the row scrolls out of view; the icon sprites
 * start fully transparent.
 */
using System.Collections.Generic;
using Quests;
using UnityEngine;
using UnityEngine.UI;

namespace Map.UnityGui
{
	public class CharacterLocationDesireTaskItem : MonoBehaviour
	{
		CharacterLocationDesireDescription.BuildingsGroupToRestorateDescription m_Description;
		WindowAnimationController m_CharacterLocationDesireInfoWindowAC = null;

#pragma warning disable 649

		[Tooltip("Carries task item background.")]
		[SerializeField]
		Image m_Background;

		[Tooltip("Carries task item background.")]
		[SerializeField]
		Color m_CompletedTaskBackgroundColor;

		[Tooltip("Carries all sprites for building's icon.")]
		[SerializeField]
		Transform m_Icon;


		[Tooltip("Ratio of icon's sides to its scale. Needed for scaling of very large and very small buildings.")]
		[SerializeField]
		Vector2 m_DecorationBoundsAndScaleRatio;

        /// <summary>
        /// This property is write-only. It scales the icon uniformly and moves it in x and y while
        /// keeping its z.
        /// </summary>
        public Game.Windows.UnityGui.DescriptionItemSetting SetIconPosition {
            set {
                m_Icon.localScale = new Vector3(value.Scale, value.Scale, value.Scale);
                m_Icon.localPosition = new Vector3(value.Position.x, value.Position.y, m_Icon.localPosition.z);
            }
        }

		[Tooltip("Displays current number of task buildings.")]
		[SerializeField]
		Text m_CurrentDecorNumberLabel = null;

		[Tooltip("Displays total number of task buildings.")]
		[SerializeField]
		Text m_TotalDecorNumberLabel = null;

		[Tooltip("Displays task text.")]
		[SerializeField]
		Text m_TaskLabel = null;

		[Tooltip("GameObject of in progress state stuff.")]
		[SerializeField]
		GameObject m_InProgressGO = null;

		[Tooltip("GameObject of satisfied state stuff.")]
		[SerializeField]
		GameObject m_SatisfiedGO = null;

		[Tooltip("Navigates to any broken task decoration.")]
		[SerializeField]
		Game.Windows.UnityGui.UnityUISimpleButton m_ShowDecorationButton = null;

		MapObjectIcon m_MapObjectIcon;
		/// <summary>
		/// This list is filled once, when the icon is created. ScaleIconOnMovement scales the
		/// parent of the first entry, so at least one sprite is needed.
		/// </summary>
		List<tk2dSprite> m_IconTk2dSprites = new List<tk2dSprite>();
		RectTransform m_RectTransform;
		float m_ItemPositionY;
		float m_ItemHeight;

#pragma warning restore 649

        public MapObject BuildingForIcon { get; private set; }

        public void Init(CharacterLocationDesireDescription.BuildingsGroupToRestorateDescription taskItemDescr, WindowAnimationController windowAC)
		{
			m_Description = taskItemDescr;
			m_CharacterLocationDesireInfoWindowAC = windowAC;
			m_RectTransform = this.transform as RectTransform;
			m_ItemHeight = m_RectTransform.rect.height;

			// The icon is built only on the first Init, from the first possible building, so
			// m_PossibleBuildings must not be empty. Later Init calls keep that icon.
			if (m_MapObjectIcon == null) {
				BuildingForIcon = Singleton<Map>.Instance.MapObjectsController.FindObject(m_Description.m_PossibleBuildings[0].m_BuildingId);
				int level = BuildingForIcon.GetFirstLevel().level;
				m_MapObjectIcon = MapObjectIcon.CreateIcon2(BuildingForIcon, level, m_Icon);

				MapObjectIcon.SetBoundsAndScaleRatio(m_MapObjectIcon, m_DecorationBoundsAndScaleRatio);

				tk2dSprite[] sprites = m_Icon.GetComponentsInChildren<tk2dSprite>();
				foreach (tk2dSprite sprite in sprites) {
					m_IconTk2dSprites.Add(sprite);
					// The sprites start fully transparent until SetIconAlpha raises their alpha.
					tk2dTools.SetAlpha(sprite, 0f);
				}
			}

			int tasksComplete = 0;
			int tasksTotal = 0;
			// Progress is summed over the group. For example, buildings at 1 of 2 and 3 of 3 give
			// 4 of 5, so the row stays in progress.
			foreach (var desireBuilding in m_Description.m_PossibleBuildings) {
				tasksComplete += desireBuilding.m_CurrentProgress;
				tasksTotal += desireBuilding.m_CountInLocation;
			}

			if (tasksComplete >= tasksTotal) {
				m_Background.color = m_CompletedTaskBackgroundColor;
			}

			m_CurrentDecorNumberLabel.text = tasksComplete.ToString();
			m_TotalDecorNumberLabel.text = "/" + tasksTotal.ToString();
			m_TaskLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(m_Description.m_PhraseLocalizationId, true, 0, true);
			m_InProgressGO.SetActive(tasksComplete < tasksTotal);
			m_SatisfiedGO.SetActive(tasksComplete >= tasksTotal);
			string decorationToDestroyId = GetFirstUnrepairedBuildingId(m_Description);
			MapObject decorationToDestroy = GetUnrepairedBuildingInOpenLocation(decorationToDestroyId);

			// The target is found once per Init, so the button keeps that object until Init runs
			// again. With no unrepaired building in an open location, clicking does nothing.
			m_ShowDecorationButton.NotFsmAction = () => {
				if (decorationToDestroy != null) {
					Tutorial.Trigger(Tutorial.Signal.TODOWindowClosed);
					ShowDecoration(decorationToDestroy);
				}
			};
		}

		/// <summary>
		/// Returns the ID of the first building whose progress is below its count, or an empty
		/// string when all buildings are done.
		/// </summary>
		private string GetFirstUnrepairedBuildingId(CharacterLocationDesireDescription.BuildingsGroupToRestorateDescription description)
		{
			string decorationToDestroyId = string.Empty;
			foreach (var desireBuilding in description.m_PossibleBuildings) {
				if (desireBuilding.m_CurrentProgress < desireBuilding.m_CountInLocation) {
					decorationToDestroyId = desireBuilding.m_BuildingId;
					break;
				}
			}
			return decorationToDestroyId;
		}

		private MapObject GetUnrepairedBuildingInOpenLocation(string buildingId)
		{
			MapObject unrepairedBuilding = null;

			Map map = Singleton<Map>.Instance;
			byte currentLocationId = map.LocationsManager.CurrentLocationId;
			// Returns the first map object with this identifier that is not closed for the current
			// location ID, or null if there is none.
			foreach (var mapObject in map.MapObjectsController.mapObjects) {
				if (mapObject.identifier == buildingId) {
                    if (!mapObject.IsInClosedLocation(currentLocationId))
                    {
                        unrepairedBuilding = mapObject;
                        break;
                    }
				}
			}
			return unrepairedBuilding;
		}

		private void ShowDecoration(MapObject decorationToShow)
		{
			var map = Singleton<Map>.Instance;
			m_CharacterLocationDesireInfoWindowAC.Hide();

			// Lock screen. mapPanZoom.ZoomTo() will unlock it at the end.
			TouchLocker.Lock();

			// The zoom runs only when the window invokes OnEndHideWindow, and the zero delay
			// defers it once more. Touch stays locked until the zoom's final step, which also
			// clears the callback so later hides do not repeat it.
			System.Action tempAction = () => {
                Tween.Delay(0f, () =>
                {
                    decorationToShow.select.Select();
                    // Zooms to 4 over 0.5 seconds, centred on the cell two steps beyond the
                    // decoration's cell in both x and y.
                    map.mapPanZoom.ZoomTo(4f, map.Cell2WorldPosition(decorationToShow.x + 2, decorationToShow.y + 2), 0.5f)
                .OnFinal(() =>
                {
                    TouchLocker.Unlock();
                    m_CharacterLocationDesireInfoWindowAC.OnEndHideWindow = null;
                });
                }).Start();
            };
			m_CharacterLocationDesireInfoWindowAC.OnEndHideWindow = tempAction;
        }

        public string GetBrokenDecoration()
        {
            return GetFirstUnrepairedBuildingId(m_Description);
        }

        public void DisableButton(bool b)
        {
            // Passing true enables the button component and false disables it.
            m_ShowDecorationButton.AttachedButton.enabled = b;
        }

        public GameObject GetProgressButton()
        {
            return m_InProgressGO;
        }

        /// <summary>
        /// Returns width of item that is shown in scroll box. (1 is a whole item).
        /// </summary>
        /// <param name="scrollHeight">Height of scroll box.</param>
        /// <param name="scrollPositionY">Scroll box position Y (at the top).</param>
        public float GetShownPartSize(float scrollHeight, float scrollPositionY)
        {
            float shownPart = 1f;

            // The formulas treat -y as the item's centre measured down from the content top. They
            // compare the item's top (centre minus half height) and its bottom against the visible
            // range.
            m_ItemPositionY = m_RectTransform.anchoredPosition.y;
            // Item top is lower than scroll top.
            if (-m_ItemPositionY - m_ItemHeight / 2f < scrollPositionY) {
                // For example, with height 100, anchored y -150 and scroll at 130, the top is 100
                // and above 130, so (150 + 50 - 130) / 100 = 0.7 is shown.
                shownPart = Mathf.Clamp((-m_ItemPositionY + m_ItemHeight / 2f - scrollPositionY)  / m_ItemHeight, 0f, 1f);
            }
            // Item bottom is higher than scroll bottom.
            else if (-m_ItemPositionY + m_ItemHeight / 2f > scrollPositionY + scrollHeight) {
                // For example, with height 100, anchored y -380, scroll at 0 and scroll height
                // 400, the bottom is 430 and past 400, so (400 - 330) / 100 = 0.7 is shown.
                shownPart = Mathf.Clamp((scrollPositionY + scrollHeight - (-m_ItemPositionY - m_ItemHeight / 2f)) / m_ItemHeight, 0f, 1f);
            }

            return shownPart;
        }

        /// <summary>
        /// Scales icon up while it's moving.
        /// </summary>
        /// <param name="shownPart">Width of item that is shown in scroll box. (1 is a whole item).</param>
        public void ScaleIconOnMovement(float shownPart)
        {
            // Maps a shown part of 0.5 to 1 onto a scale of 0 to 1, so 0.75 gives 0.5. Half shown
            // or less scales the icon to zero.
            float coeff = Mathf.Clamp((shownPart - 0.5f) * 2f, 0f, 1f);
            m_IconTk2dSprites[0].transform.parent.transform.localScale = Vector3.one * coeff;
        }

        public void SetIconAlpha(float alpha)
        {
            foreach (var sprite in m_IconTk2dSprites) {
                tk2dTools.SetAlpha(sprite, alpha);
            }
        }
    }
}

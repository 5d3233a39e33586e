/*
 * Shows or hides map darkness according to m_CurrentOpenLocationId. Dynamic parts whose id is at
 * or below it are revealed and static parts stay dark. Map objects, the background and the swamp
 * fog switch between dark and light modes. Update polls the id each frame and reruns
 * UpdateDarkness when it changes. Clicking a part selects it for four seconds, lighting it and its
 * objects temporarily; a tagged delay tween then reverts them, and a new click first unselects the
 * previous location.
 */
using UnityEngine;

namespace Map
{
    public class Darkness : MonoBehaviour
    {
        public DarknessPart[] m_StaticDarknessParts;
        public DarknessPart[] m_DynamicDarknessParts;
        public LocationTitle m_LocationTitlePrefab;

        public byte m_CurrentOpenLocationId;
        public byte m_BridgeLocationId;
        public byte m_SwampLocationId;

        /// <summary>
        /// Holds the last id applied; Update compares it each frame to detect a change.
        /// </summary>
        private byte m_OldOpenLocationId;

        private void Update()
        {
            if (m_CurrentOpenLocationId != m_OldOpenLocationId)
            {
                UpdateDarkness();
                m_OldOpenLocationId = m_CurrentOpenLocationId;
            }
        }

        private void UpdateParts()
        {
            // показываем все статичные части
            for (int i = 0; i < m_StaticDarknessParts.Length; i++)
                m_StaticDarknessParts[i].Show();

            // скрываем или показываем динамичные части темноты
            for (int i = 0; i < m_DynamicDarknessParts.Length; i++)
            {
                // Ids are ordered: with open id 30, parts 10, 20 and 30 fade out and 40 and above
                // stay dark.
                if (m_DynamicDarknessParts[i].m_PartId <= m_CurrentOpenLocationId)  // скрываем открытую часть
                    m_DynamicDarknessParts[i].Hide();
                else
                    m_DynamicDarknessParts[i].Show();
            }
        }

        private void UpdateMap()
        {
            Map map = Map.Instance;

            // затемняем предметы/здания на закрытых локациях и осветляем на открытых
            foreach (MapObject m in map.MapObjectsController.mapObjects)
                if (m.IsInClosedLocation(m_CurrentOpenLocationId))
                    m.Darken();
                else
                    m.Lighten();

            // переключаем режим фона
            if (m_BridgeLocationId > m_CurrentOpenLocationId)
                map.m_Environment.Darken();
            else
                map.m_Environment.Lighten();

            // переключаем режим болота
            MapObject water = map.MapObjectsController.mapObjects.Find(m => m.identifier == "water");
            // The swamp is found through the identifier of the water object; without that object
            // the fog step is skipped.
            if (water != null)
            {
                var swamp = water.GetComponent<global::Map.Buildings.Swamp>();

                // The fog is hidden while the swamp location is still closed and shown once the
                // open id reaches it.
                if (m_SwampLocationId > m_CurrentOpenLocationId)
                    swamp.HideFog();
                else
                    swamp.ShowFog();
            }
        }

        public void UpdateDarkness()
        {
            // Recorded first so that Update does not run this again for the same id.
            m_OldOpenLocationId = m_CurrentOpenLocationId;

            // скрытие/показ определенных отдельных частей темноты
            UpdateParts();

            // обработка предметов на локациях
            UpdateMap();
        }

        public void OnDarknessPartClick(DarknessPart dark)
        {
            var map = Map.Instance;

            global::Map.Minions.CharacterPhrasesManager.Instance.OnLocationClick();

            // Only one location stays selected at a time.
            if (map.m_SelectedLocation != null)
            {
                UnselectLocation(map.m_SelectedLocation);
                map.OnLocationUnselect();
            }

            SelectLocation(dark);
        }

        private void SelectLocation(DarknessPart dark)
        {
			// Selection is ignored while a cutscene dialog plays or while any of the listed
			// tutorials is active.
			if(Game.Windows.UnityGui.CutSceneManager.Instance.IsDialogPlaying || Tutorial.IsTutorialActive(Tutorial.Type.Puzzle) || Tutorial.IsTutorialActive(Tutorial.Type.ToDoList) || Tutorial.IsTutorialActive(Tutorial.Type.Decoration) || Tutorial.IsTutorialActive(Tutorial.Type.RewardHouses) || Tutorial.IsTutorialActive(Tutorial.Type.ThirdQuestNew) || Tutorial.IsTutorialActive(Tutorial.Type.SecondQuestNew) || Tutorial.IsTutorialActive(Tutorial.Type.RestoreAllDecoration) || Tutorial.IsTutorialActive(Tutorial.Type.FirstQuestNew))
				return;

			TouchLocker.Lock(-1f);

			var map = Map.Instance;
			map.m_SelectedLocation = dark;
            map.OnLocationSelect();
            dark.TemporaryHide();

			foreach (MapObject m in map.MapObjectsController.mapObjects)
			{
				if (m.m_LocationId == dark.m_PartId)
					m.TemporaryLighten();
			}

			TouchLocker.Unlock();

			// The tag holds the part id, so UnselectLocation can stop this exact timer if the
			// location is unselected before the 4 s pass.
			Tween.Delay(4.0f, () =>
			{
				UnselectLocation(dark);
            })
            .Target(this)
            .Tags("wait_before_location_unselection_" + dark.m_PartId)
            .Start();
        }

		public void UnselectLocation(DarknessPart dark)
		{
			var map = Map.Instance;
			map.m_SelectedLocation = null;
			map.OnLocationUnselect();

			// Stops the pending auto-unselect, so the timer cannot unselect this part a second
			// time.
			Tween.Stop(this, "wait_before_location_unselection_" + dark.m_PartId);

			dark.ShowFromTemporaryHide();

			foreach (MapObject m in map.MapObjectsController.mapObjects)
			{
                if (m.m_LocationId == dark.m_PartId)
					m.DarkenFromTemporaryLighten();
			}
		}
	}
}

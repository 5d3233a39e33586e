/*
 * Tracks which map location is open and drives the darkness overlay over the map. Location ids
 * step by 10 and are cast to byte to match each DarknessPart's m_PartId. OpenLocation keeps the
 * current id in step in three places: the field, the darkness instance and
 * State.current.LastOpenLocationId. Load must run before Init, which creates the darkness instance
 * once and hands it the id. The other methods move the id one step forward or back, or look up
 * darkness parts by id or index.
 */
using Map;
using UnityEngine;

namespace Quests
{
    public class GameLocationsManager
    {
        public enum LocationNumber
        {
            Unassigned = 0,
            First = 10,
            Second = 20,
            Third = 30,
            Fourth = 40,
            Fifth = 50,
            Sixth = 60,
            Seventh = 70,
            Eighth = 80,
            Nineth = 90,
            Tenth = 100,
            Eleventh = 110,
            Twelveth = 120,
        }
        
        public Darkness m_DarknessPrefab;

        private Darkness m_DarknessInstance;

        private LocationNumber m_CurrentLocationId;

        public Darkness Darkness
        {
            get { return m_DarknessInstance; }
        }

        public byte CurrentLocationId
        {
            get { return (byte)m_CurrentLocationId; }
        }

        public GameLocationsManager()
        {
        }

        public void Load()
        {
            // Reads the saved id only; the darkness instance picks it up when Init runs.
            m_CurrentLocationId = (LocationNumber) Game.State.current.LastOpenLocationId;
        }

        public void Reset()
        {
            // Writes Eighth (80) to the saved state but leaves the current field untouched, so the
            // change shows only after the next Load.
            Game.State.current.LastOpenLocationId = (byte)LocationNumber.Eighth;
        }

        public void Init(Darkness darknessPrefab)
        {
            Map.Map map = Singleton<Game.State>.Instance.map;
            // The instance is created once under the map environment; later calls reuse it and
            // only refresh its open id.
            if (m_DarknessInstance == null)
            {
                m_DarknessInstance = GameObject.Instantiate(darknessPrefab, map.m_Environment.transform);
            }

            m_DarknessInstance.m_CurrentOpenLocationId = (byte) m_CurrentLocationId;
        }

        public void UpdateDarkness()
        {
            // Needs Init to have created the instance first.
            m_DarknessInstance.UpdateDarkness();
            ScreenshotTaker.Instance.MoveToLastOpenedLocation();
        }

        public void OpenLocation(LocationNumber locationId)
        {
            // The field, the darkness instance and the saved state are updated together before the
            // darkness is redrawn; any value is accepted, Unassigned included.
            m_CurrentLocationId = locationId;
            m_DarknessInstance.m_CurrentOpenLocationId = (byte) locationId;
            Game.State.current.LastOpenLocationId = (byte) locationId;
            UpdateDarkness();
        }

        public DarknessPart GetNextLocation()
        {
            // Advances one step up to Eighth, e.g. Third (30) gives the part for Fourth (40).
            // Unassigned logs an error, and Nineth or later keep the current id, so those look up
            // the current part. Nothing is opened or saved here.
            LocationNumber nextLocation = m_CurrentLocationId;
            DarknessPart nextLocationPart = null;

            switch (m_CurrentLocationId)
            {
                case LocationNumber.Unassigned:
                    Debug.LogError("Current location was badly assigned");
                    break;
                case LocationNumber.First:
                    nextLocation = LocationNumber.Second;
                    break;
                case LocationNumber.Second:
                    nextLocation = LocationNumber.Third;
                    break;
                case LocationNumber.Third:
                    nextLocation = LocationNumber.Fourth;
                    break;
                case LocationNumber.Fourth:
                    nextLocation = LocationNumber.Fifth;
                    break;
                case LocationNumber.Fifth:
                    nextLocation = LocationNumber.Sixth;
                    break;
                case LocationNumber.Sixth:
                    nextLocation = LocationNumber.Seventh;
                    break;
                case LocationNumber.Seventh:
                    nextLocation = LocationNumber.Eighth;
                    break;
                case LocationNumber.Eighth:
                    nextLocation = LocationNumber.Nineth;
                    break;
            }

            nextLocationPart = GetDarknessPart((byte)nextLocation);
            return nextLocationPart;
        }

        public void CloseCurrentLocation()
        {
            // Steps back one location through OpenLocation, so the change is saved and redrawn.
            // First goes to Unassigned, while Nineth and later match no case and nothing happens.
            switch (m_CurrentLocationId)
            {
                case LocationNumber.Unassigned:
                    Debug.LogError("All locations are already closed");
                    break;
                case LocationNumber.First:
                    OpenLocation(LocationNumber.Unassigned);
                    break;
                case LocationNumber.Second:
                    OpenLocation(LocationNumber.First);
                    break;
                case LocationNumber.Third:
                    OpenLocation(LocationNumber.Second);
                    break;
                case LocationNumber.Fourth:
                    OpenLocation(LocationNumber.Third);
                    break;
                case LocationNumber.Fifth:
                    OpenLocation(LocationNumber.Fourth);
                    break;
                case LocationNumber.Sixth:
                    OpenLocation(LocationNumber.Fifth);
                    break;
                case LocationNumber.Seventh:
                    OpenLocation(LocationNumber.Sixth);
                    break;
                case LocationNumber.Eighth:
                    OpenLocation(LocationNumber.Seventh);
                    break;
            }
        }

        public DarknessPart GetDarknessPart(byte locationId)
        {
            // Linear search by id; if no part matches, the last part in the array is returned
            // instead of null.
            foreach (DarknessPart part in Darkness.m_DynamicDarknessParts)
            {
                if (part.m_PartId == locationId)
                {
                    return part;
                }
            }

            return Darkness.m_DynamicDarknessParts[Darkness.m_DynamicDarknessParts.Length - 1];
        }

        public int GetAllOpenedLocation()
        {
            // Returns an array index, not a count: the highest index whose part id is at or below
            // the current id. For example, ids 10, 20, 30 with current 20 give 1; if no part
            // qualifies it returns 1.
            for (int i = Darkness.m_DynamicDarknessParts.Length - 1; i >= 0; i--)
            {
                if (Darkness.m_DynamicDarknessParts[i].m_PartId <= CurrentLocationId)
                {
                    return i;
                }
            }

            return 1;
        }

        public DarknessPart GetLastDarknessPart(byte locationId)
        {
            for (int i = 0; i < Darkness.m_DynamicDarknessParts.Length; i++)
            {
                // While the current location is Second no part matches, so the result is always
                // the part at index 1, which is also the fallback when no id matches.
                if (Darkness.m_DynamicDarknessParts[i].m_PartId == locationId && m_CurrentLocationId != LocationNumber.Second)
                {
                    return Darkness.m_DynamicDarknessParts[i];
                }
            }

            return Darkness.m_DynamicDarknessParts[1];
        }

        public void SwitchHud(bool isActivate)
        {
            for (int i = 0; i < Darkness.m_DynamicDarknessParts.Length; i++)
            {
                if (Darkness.m_DynamicDarknessParts[i].hudsTransform != null)
                {
                    Darkness.m_DynamicDarknessParts[i].hudsTransform.gameObject.SetActive(isActivate);
                }
                
                // Quest popups are touched only in alien mode, and they are hidden whether the
                // HUDs are being switched on or off.
                if (!Game.State.current.isAlien) continue;
                
                DarknessPartQuest darknessPartQuest = Darkness.m_DynamicDarknessParts[i].GetComponent<DarknessPartQuest>();
                        
                if (darknessPartQuest != null)
                {
                    darknessPartQuest.PopupQuestTouchInstance.Hide();
                }
            }
        }
        
    }
}

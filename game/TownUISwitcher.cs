/*
 * Shows or hides parts of the town interface across map objects, location HUDs, prize drops and
 * special citizens' popups. SwitchMapObjectUI sets each named HUD on every map object separately.
 * SwitchUI instead toggles whole object HUDs, location HUDs, prizes and citizen popups at once.
 * Map objects without a HUD transform are skipped in both methods.
 */
using Map.Minions;
using Map.Prizes;
using System.Collections.Generic;

public class TownUISwitcher
{
    private Map.Map m_Map;

    public TownUISwitcher(Map.Map map)
    {
        m_Map = map;
    }

    public void SwitchMapObjectUI(bool Info, bool Informer, bool InformerCollection, bool InformerMaster, bool Build, bool InformerConnection, bool Destroy, bool ProgressBar)
    {
        List<Map.MapObject> mapObjects = m_Map.MapObjectsController.mapObjects;
        foreach (Map.MapObject current in mapObjects)
        {
            if (current.hudsTransform == null)
            {
                continue;
            }
            // The Informer flag drives the HUD named "InformerGarden"; each other flag drives the
            // HUD of its own name.
            current.EnableHUD(Informer, "InformerGarden");
            current.EnableHUD(Build, "Build");
            current.EnableHUD(InformerConnection, "InformerConnection");
            current.EnableHUD(InformerCollection, "InformerCollection");
            current.EnableHUD(Destroy, "Destroy");
            current.EnableHUD(ProgressBar, "ProgressBar");
            current.EnableHUD(InformerMaster, "InformerMaster");
            current.EnableHUD(Info, "Info");
        }
    }

    public void SwitchUI(bool buildingInformers, bool drop, bool citizenInformers)
    {
        List<Map.MapObject> mapObjects = m_Map.MapObjectsController.mapObjects;
        foreach (Map.MapObject current in mapObjects)
        {
            if (current.hudsTransform != null)
            {
                current.SetActiveHud(buildingInformers);
            }
        }
        // Location HUDs follow the same flag as the building informers.
        m_Map.LocationsManager.SwitchHud(buildingInformers);

        List<Base> items = m_Map.prizes.prizes;
        foreach (Base current2 in items)
        {
            // Each prize object is activated or deactivated outright by the drop flag.
            current2.gameObject.SetActive(drop);
        }

        List<ScenarioCitizen> allCitizens = Singleton<SpecialCitizensController>.Instance.GetAllCitizens();
        foreach (ScenarioCitizen current3 in allCitizens)
        {
            // Each citizen's popup transform is toggled by citizenInformers.
            current3.m_PopupsTransform.gameObject.SetActive(citizenInformers);
        }
    }
}

/*
 * Asks the player to rate the game, using the number of active checkmark objects as the mark. A
 * mark of at least four opens the app URL, while a lower one only logs an error; either way all
 * dialogs are then hidden. On disable it resets citizens on map objects outside closed locations.
 */
using System.Linq;
using UnityEngine;
using Game.Windows.UnityGui;
using Adapters;
using Game.Windows;

/// <summary>
/// Окно попросить оценить игру.
/// </summary>
public class RateTheGameWindow : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_rateCheckmarks;

	[SerializeField]
	private UnityUISimpleButton m_applyRateButton;
	private readonly int m_minimalGoodMark = 4;

    //---------------------------------------------------------------------
    /// <summary>
    /// Назначение обработчиков событий.
    /// </summary>
    private void Start()
	{
		m_applyRateButton.NotFsmAction= OnGameRate;
 	}
    //---------------------------------------------------------------------
    private void OnEnable()
	{
		// Every checkmark is switched on each time the window opens, so an untouched rating counts
		// as the full array length.
		SetActiveRateCheckmarks(true);
	}
	//---------------------------------------------------------------------
	/// <summary>
	/// Перевод заключённых в состояние БД для повтороного запуска анимации при открытии окна.
	/// </summary>
	private void OnDisable()
	{
		var map = Map.Map.Instance;
		foreach (var mapObject in map.MapObjectsController.mapObjects)
		{
			if (!mapObject.IsInClosedLocation(map.LocationsManager.CurrentLocationId))
			{
				mapObject.SetUpCitizens(false);
			}            
		}
	}
    //---------------------------------------------------------------------
    private void OnGameRate()
	{
		var mark = FormMark();
		// E.g. with five checkmarks of which three are active the mark is 3, which is below 4, so
		// the URL isn't opened.
		if (mark < m_minimalGoodMark)
		{
			Debug.LogError("Notification window not implemented;");
		}
		else
		{
			Application.OpenURL(Game.State.Instance.AppURL);
		}

		DialogAdapter.HideAllWindows();
	}
	//---------------------------------------------------------------------
	private int FormMark()
	{
		var markByCheckmarks = m_rateCheckmarks.Count(x => x.activeSelf == true);
		return markByCheckmarks;
	}
	//---------------------------------------------------------------------
	private void SetActiveRateCheckmarks(bool value)
	{
		foreach (var item in m_rateCheckmarks)
		{
			item.SetActive(value);
		}
	}
}

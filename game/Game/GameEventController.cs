/*
 * Finds which configured game events are live for the player, puts a button for each on the HUD
 * and opens the event window for one. Init loads GameEventsConfig, filters it through
 * IsActualEvent into _actualEvents and builds _eventButtons in the same order; calling Init again
 * destroys the buttons and rebuilds both lists. After a match-3 level of an event quest,
 * NotifyFinishMatch3 updates level progress, waits for scene transitions and reopens the window.
 * Per-event timestamps in PlayerPrefs keep countdowns from growing when the device clock is set
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Windows.UnityGui;
using MatchGame;
using Quests;
using UnityEngine;

namespace Game
{
	public class GameEventController : Singleton<GameEventController>
	{
		[SerializeField, Tooltip("Prefab for create event button on HUD")]
		private GameObject _eventButtonPrefab;

		private GameEventsConfig _eventsConfig;

		private List<GameEventModel> _actualEvents;

		private WindowAnimationController _eventWindowFsm;

		private EventWindow _eventsWindow;

		private List<GameObject> _eventButtons;

		private bool _isInit;

		/// <summary>
		/// Zero before Init creates the list, so OnApplicationQuit loops zero times before Init.
		/// </summary>
		private int CountEvents
		{
			get { return _actualEvents == null ? 0 : _actualEvents.Count; }
		}

		public List<GameEventModel> ActualEvent
		{
			get { return _actualEvents; }
		}

		public bool IsInit
		{
			get { return _isInit; }
		}

		/// <summary>
		/// A repeat call rebuilds lists and buttons against the current time and progress without
		/// loading the config again.
		/// </summary>
		public void Init()
		{
			if (_isInit)
			{
				ReInitialize();
				return;
			}
			_eventsConfig = new GameEventsConfig();
			_eventsConfig.LoadInGame();
			_actualEvents = new List<GameEventModel>();
			_eventButtons = new List<GameObject>();
			UpdateActiveEvents();
			CreateEventButtons();
			_isInit = true;
		}

		private void ReInitialize()
		{
			foreach (GameObject button in _eventButtons)
			{
				Destroy(button.gameObject);
			}
			_eventButtons.Clear();
			_actualEvents.Clear();
			UpdateActiveEvents();
			CreateEventButtons();
		}

		private void UpdateActiveEvents()
		{
			foreach (var gameEvent in _eventsConfig.Events)
			{
				if (!IsActualEvent(gameEvent))
				{
					continue;
				}
				_actualEvents.Add(gameEvent);
			}
		}

		/// <summary>
		/// Same filters as IsActualEvent, except that only events whose start is still ahead are
		/// kept, whatever their end date.
		/// </summary>
		public List<GameEventModel> GetPossibleEventsInFuture()
		{
			List<GameEventModel> possibleEvents = new List<GameEventModel>();
			foreach (var gameEvent in _eventsConfig.Events)
			{
				int timeNowInSeconds = Common.DateTimeToUnixTimeStamp(DateTime.Now);
				if (gameEvent.StartDate <= timeNowInSeconds)
				{
					continue;
				}
				if (GameQuestsSingleton.Instance.QuestsManager.GetQuestCompleteTotalCount(gameEvent.StartQuestId) == 0)
				{
					continue;
				}
				if (State.player.Events.IsFinishEvent(gameEvent.EventId))
				{
					continue;
				}
				if (!string.IsNullOrEmpty(gameEvent.DependencyEvent) &&
					!State.player.Events.IsFinishEvent(gameEvent.DependencyEvent))
				{
					continue;
				}
				possibleEvents.Add(gameEvent);
			}
			return possibleEvents;
		}

		/// <summary>
		/// An event is live only strictly between StartDate and EndDate in Unix seconds, after its
		/// start quest has been completed at least once, while it is unfinished and its dependency,
		/// if named, is finished.
		/// </summary>
		private static bool IsActualEvent(GameEventModel @event)
		{
			int timeNowInSeconds = Common.DateTimeToUnixTimeStamp(DateTime.Now);
			if (@event.StartDate >= timeNowInSeconds || @event.EndDate <= timeNowInSeconds)
			{
				return false;
			}
			int th = GameQuestsSingleton.Instance.QuestsManager.GetQuestCompleteTotalCount(@event.StartQuestId);
			if (th == 0)
			{
				return false;
			}
			if (State.player.Events.IsFinishEvent(@event.EventId))
			{
				return false;
			}
			if (!string.IsNullOrEmpty(@event.DependencyEvent) &&
				!State.player.Events.IsFinishEvent(@event.DependencyEvent))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each button joins _eventButtons before its component checks, so even one without
		/// UnityUISimpleButton is destroyed by ReInitialize.
		/// </summary>
		private void CreateEventButtons()
		{
			DateTime now = DateTime.Now;

			for (int i = 0; i < CountEvents; i++)
			{
				GameObject currEventButton =
					Instantiate(_eventButtonPrefab, Map.Map.Instance.m_HUD.RootDynamicButtons);

				_eventButtons.Add(currEventButton);

				var button = currEventButton.GetComponent<Game.Windows.UnityGui.UnityUISimpleButton>();
				if (button == null)
				{
					continue;
				}
				var currEvent = _actualEvents[i];

				var eventTimer = currEventButton.GetComponent<EventCounter>();
				if (eventTimer != null)
				{
					// Remaining seconds are counted from the time FraudBlocking returns, not from
					// the raw clock.
					now = FraudBlocking(currEvent.EventId, now);

					eventTimer.SetEventValue(currEvent.EndDate - Common.DateTimeToUnixTimeStamp(now),
					() =>
					{
						// On timer end, a fully completed event keeps its button and stored
						// timestamp; otherwise both are removed.
						if (State.player.Events.IsEventCompleteAllLevel(currEvent))
						{
							return;
						}
						PlayerPrefs.DeleteKey(currEvent.EventId);
						_eventButtons.Remove(currEventButton);
						Destroy(currEventButton);
					});
				}

				var spr = ResourceLoadHelper.GetInstance().GetRenvevoRes("event_icon_" + currEvent.EventId);
				if (spr == null)
				{
					spr = UnityEngine.Resources.Load<Sprite>("RenvevoRes/event_icon_default");
				}

				// The icon is set only when the prefab has an EventCounter.
				if (eventTimer != null)
				{
					eventTimer.SetEventIcon(spr);
				}

				button.NotFsmAction =
					() =>
					{
						ShowEventWindow(currEvent);
						Hashtable analytics_data = new Hashtable();
						analytics_data.Add(currEvent.EventId, "enter");
						Analytics.SendCityAnalytic(Analytics.CityEventCategory.EventWindow, analytics_data);
					};
			}
		}


		/// <summary>
		/// Only results of GameEvent quests count. Completed levels are recorded; with none, a
		/// failure that cost lives wipes the event's progress. The window reopens only while the
		/// entrance counter is positive and after transitions finish, and the health window shows
		/// instead when energy is out.
		/// </summary>
		public void NotifyFinishMatch3(Match3Result levelResult)
		{
			if (levelResult.QuestType != QuestType.GameEvent)
			{
				return;
			}
			if (!_isInit)
			{
				Init();
			}
			var eventModel = _eventsConfig.Events.Find(a => a.EventId == levelResult.EventId);
			if (eventModel == null)
			{
				return;
			}
			if (levelResult.CompletedGames.Length > 0)
			{
				foreach (var completedGame in levelResult.CompletedGames)
				{
					State.player.Events.AddCompleteLevel(levelResult.EventId, completedGame.LevelId);
				}
			}
			else if (levelResult.FailedGames.Length > 0 && levelResult.UsedLives > 0)
			{
				State.player.Events.ClearCompleteLevels(eventModel);
			}
			if (GameQuestsSingleton.m_MatchGameEntranceCounter <= 0)
			{
				return;
			}
			StartCoroutine(WaitFinishOpenCase(() =>
			{

				if (State.player.energyState.IsEnergyOver())
				{
					DialogsManager.GetWindowFSMUnityUI("RenvevoHealthInProgressWindow", String.Empty).Show();
				}
				else
				{
					ShowEventWindow(eventModel);
				}
			}));
		}

		/// <summary>
		/// Blocks touches while polling every 0.1 seconds for the case transition to be hidden and
		/// the clouds to stop, then unlocks before the callback.
		/// </summary>
		private static IEnumerator WaitFinishOpenCase(Action onComplete)
		{
			var caseT = Main.Instance.synchronizer.caseTransition;
			var clT = Main.Instance.synchronizer.cloudsTransition;
			TouchLocker.Lock();
			while (caseT.State != CaseTransition.CaseState.Hidden || clT.AreMoving)
			{
				yield return new WaitForSeconds(0.1f);
			}
			TouchLocker.Unlock();
			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Does nothing for a null or no longer live event; the window and its EventWindow are
		/// looked up once and then cached.
		/// </summary>
		public void ShowEventWindow(GameEventModel eventModel)
		{
			if (eventModel == null)
			{
				return;
			}
			if (!IsActualEvent(eventModel))
			{
				return;
			}

			if (_eventWindowFsm == null)
			{
				_eventWindowFsm = DialogsManager.GetWindowFSMUnityUI("RenvevoEventsWindow", String.Empty);
			}


			if (_eventsWindow == null)
			{
				_eventsWindow = _eventWindowFsm.GetComponent<EventWindow>();
			}

			if (_eventsWindow != null)
			{
				_eventsWindow.Init(eventModel);
			}

			if (_eventWindowFsm != null)
			{
				_eventWindowFsm.Show();
			}
		}

		/// <summary>
		/// Hides HUD buttons, plays the event dialog, waits frame by frame for it to end, then
		/// marks it finished before the callback.
		/// </summary>
		private IEnumerator PlayDialog(GameEventModel currEvent, Action<GameEventModel> callBack = null)
		{
			yield return StartCoroutine(Map.Map.Instance.m_HUD.SmoothSwitchAllHUDButtons(false));

			var cutSceneManager = CutSceneManager.Instance;
			cutSceneManager.PlayDialog(DialogType.Event, GetDialogDescription(currEvent));

			while (cutSceneManager.IsDialogPlaying)
			{
				yield return new WaitForEndOfFrame();
			}
			State.player.Events.AddFinishDialog(currEvent.EventId);

			if (callBack != null)
			{
				callBack(currEvent);
			}
		}

		/// <summary>
		/// Stores the quit time for each live event so the next launch compares against it.
		/// </summary>
		private void OnApplicationQuit()
		{
			DateTime now = DateTime.Now;

			for (int i = 0; i < CountEvents; i++)
			{
				FraudBlocking(_actualEvents[i].EventId, now);
			}
		}

		/// <summary>
		/// Keeps the latest time seen per event under its EventId key. If the clock is at or before
		/// the stored time, the stored time is returned, e.g. stored 12:00 and now 11:00 gives
		/// 12:00, so setting the clock back does not lengthen the countdown.
		/// </summary>
		private DateTime FraudBlocking(string eventName, DateTime now)
		{
			if (!PlayerPrefs.HasKey(eventName))
			{
				PlayerPrefs.SetString(eventName, now.ToBinary().ToString());
				return now;
			}
			string oldDate = PlayerPrefs.GetString(eventName);
			long longValue = Int64.Parse(oldDate);
			DateTime oldDateTime = DateTime.FromBinary(longValue);
			int check = DateTime.Compare(now, oldDateTime);
			if (check <= 0)
			{
				return oldDateTime;
			}
			PlayerPrefs.SetString(eventName, now.ToBinary().ToString());
			return now;
		}

		/// <summary>
		/// Character names must match CitizenName members; Enum.Parse throws ArgumentException
		/// otherwise.
		/// </summary>
		private static DialogDescription GetDialogDescription(GameEventModel gameEvent)
		{
			var list = new List<DialogMessage>();

			foreach (var dialog in gameEvent.EventDialog)
			{
				CitizenName name = (CitizenName)Enum.Parse(typeof(CitizenName),
					dialog.Character.ToString());
				list.Add(new DialogMessage
				{
					character = name,
					message = dialog.LocalizationDialogId
				});
			}
			return new DialogDescription {Dialog = list, };
		}
	}
}

/*
 * Drives the looping chain of finisher quests from GameFinisherConfig: which one is current, its
 * opening and closing dialogs, its match-3 results, and moving on to the next. The current
 * finisher is cached in _currentFinisher and mirrored to
 * State.player.Finisher.CurrentPlayFinisherId, which is read back when the cache is empty. Init
 * must run before any other call and again after Clear, since every lookup reads _finisherConfig.
 * CompleteFinisher plays the finish dialog and advances, wrapping from the last finisher to the
 * first.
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
	public class GameFinisherController : Singleton<GameFinisherController>
	{
		private GameFinisherConfig _finisherConfig;

		private WindowAnimationController _finisherWindowFsm;

		private FinisherWindowUGUI _finisherWindow;

		private GameFinisherModel _currentFinisher;

		public void Init()
		{
			_finisherConfig = new GameFinisherConfig();
			_finisherConfig.LoadInGame();
		}

		/// <summary>
		/// Needs Init first. An empty config logs an error and returns null; a missing or unknown
		/// stored ID makes the first finisher current and stores its ID. The result stays cached
		/// until CompleteCurrentFinisher or Clear changes it.
		/// </summary>
		public GameFinisherModel GetCurrentFinisherQuest
		{
			get
			{
				if (_currentFinisher != null)
				{
					return _currentFinisher;
				}

				if (_finisherConfig.Finishers.Count == 0)
				{
					Debug.LogError("Finisher in config can't == 0");
					return null;
				}

				string playNowFinisherId = State.player.Finisher.CurrentPlayFinisherId;
				if (string.IsNullOrEmpty(playNowFinisherId))
				{
					_currentFinisher = _finisherConfig.Finishers[0];
					State.player.Finisher.CurrentPlayFinisherId = _currentFinisher.FinisherId;
				}
				_currentFinisher = _finisherConfig.Finishers.Find(model => model.FinisherId == playNowFinisherId);
				if (_currentFinisher == null)
				{
					_currentFinisher = _finisherConfig.Finishers[0];
					State.player.Finisher.CurrentPlayFinisherId = _currentFinisher.FinisherId;
				}
				return _currentFinisher;
			}
		}

		/// <summary>
		/// Marks the finisher started; the start dialog plays only while it is not marked done for
		/// this finisher, and the mark is set after it ends.
		/// </summary>
		public void StartFinisher()
		{
			State.player.Finisher.IsFinisherStarted = true;
			if (State.player.Finisher.IsCompleteDialog(GetCurrentFinisherQuest.FinisherId))
			{
				DialogsManager.GetWindowFSMUnityUI("FinisherWindow", String.Empty).Show();
			}
			else
			{
				StartCoroutine(PlayDialog(GetCurrentFinisherQuest.StartDialog,
					() =>
					{
						State.player.Finisher.AddFinishDialog(GetCurrentFinisherQuest.FinisherId);
						DialogsManager.GetWindowFSMUnityUI("FinisherWindow", String.Empty).Show();
					}));
			}
		}

		/// <summary>
		/// Null or empty dialogs run the callback at once without hiding HUD buttons.
		/// </summary>
		private IEnumerator PlayDialog(GameFinisherModel.FinisherMinionDialog[] dialogs, Action callBack = null)
		{
			if (dialogs == null || dialogs.Length == 0)
			{
				if (callBack != null)
				{
					callBack();
				}
				yield break;
			}

			yield return StartCoroutine(Map.Map.Instance.m_HUD.SmoothSwitchAllHUDButtons(false));

			var cutSceneManager = CutSceneManager.Instance;
			cutSceneManager.PlayDialog(DialogType.Finisher, GetDialogDescription(dialogs));

			while (cutSceneManager.IsDialogPlaying)
			{
				yield return new WaitForEndOfFrame();
			}

			if (callBack != null)
			{
				callBack();
			}
		}

		private DialogDescription GetDialogDescription(GameFinisherModel.FinisherMinionDialog[] dialogs)
		{
			var list = new List<DialogMessage>();

			foreach (var dialog in dialogs)
			{
				// Throws ArgumentException for a Character name that is not a CitizenName member.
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

		public bool IsCurrentFinisherComplete()
		{
			var finisher = GetCurrentFinisherQuest;

			if (finisher == null)
			{
				return false;
			}

			return State.player.Finisher.IsFinisherCompleteAllLevel(finisher);
		}

		/// <summary>
		/// A failure that cost lives wipes game progress; otherwise each completed game is recorded
		/// and its GameCurrencyCount is added to the player.
		/// </summary>
		public void NotifyFinishMatch3(Match3Result levelResult)
		{
			if (levelResult.UsedLives > 0 && levelResult.FailedGames.Length > 0)
			{
				State.player.Finisher.ClearGameProgress();
			}
			else
			{
				var finisher = GetCurrentFinisherQuest;

				foreach (var completedGame in levelResult.CompletedGames)
				{
					State.player.Finisher.AddCompleteLevel(finisher.FinisherId, completedGame.LevelId);
					State.player.GameCurrency += completedGame.GameCurrencyCount;
				}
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
					DialogsManager.GetWindowFSMUnityUI("FinisherWindow", String.Empty).Show();
				}
			}));
		}

		/// <summary>
		/// The same wait as the event controller's, plus half a second before touches unlock.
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
			yield return new WaitForSeconds(0.5f);
			TouchLocker.Unlock();
			if (onComplete != null)
			{
				onComplete();
			}
		}

		/// <summary>
		/// Resets level and dialog progress, then moves to the next finisher in config order,
		/// wrapping from last to first: with three finishers, index 2 leads to index 0. With fewer
		/// than two finishers it logs and keeps the current one.
		/// </summary>
		private void CompleteCurrentFinisher()
		{
			State.player.Finisher.ClearGameProgress();

			State.player.Finisher.ClearDialogProgress();

			var maxFinisher = _finisherConfig.Finishers.Count;

			if (maxFinisher == 0)
			{
				Debug.LogError("Finisher config can't have 0 finishers");
				return;
			}

			if (maxFinisher == 1)
			{
				Debug.LogWarning("Finisher config have 1 finisher quest");
				return;
			}
			string currFinisherId = GetCurrentFinisherQuest.FinisherId;

			for (int index = 0; index < maxFinisher; index++)
			{
				GameFinisherModel currentFinisher = _finisherConfig.Finishers[index];
				if (currentFinisher.FinisherId != currFinisherId)
				{
					continue;
				}
				if (maxFinisher == index + 1)
				{
					_currentFinisher = _finisherConfig.Finishers[0];
				}
				else
				{
					_currentFinisher = _finisherConfig.Finishers[index + 1];
				}
				break;
			}
			if (_currentFinisher == null)
			{
				Debug.LogError("Don't find next finisher");
				return;
			}
			State.player.Finisher.CurrentPlayFinisherId = _currentFinisher.FinisherId;
		}

		/// <summary>
		/// FinishDialog is read before CompleteCurrentFinisher switches, so the dialog belongs to
		/// the finisher just completed. The switch runs once the coroutine first yields, while the
		/// dialog may still be playing; the callback later unblocks the HUD and shows its buttons.
		/// </summary>
		public void CompleteFinisher()
		{
			StartCoroutine(PlayDialog(GetCurrentFinisherQuest.FinishDialog, () =>
			{
				Map.Map.Instance.m_HUD.ForceBlockHud = false;
				Map.Map.Instance.m_HUD.StartCoroutine(Map.Map.Instance.m_HUD.SmoothSwitchAllHUDButtons(true));
			}));
			CompleteCurrentFinisher();
		}

		/// <summary>
		/// Drops the config too, so Init must run again before the next lookup.
		/// </summary>
		public void Clear()
		{
			_finisherConfig = null;
			_finisherWindowFsm = null;
			_finisherWindow = null;
			_currentFinisher = null;
		}
	}
}

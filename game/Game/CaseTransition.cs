using Quests;
using System;

using UnityEngine;

namespace Game
{
	/// <summary>
	/// Animation of opening the case and closing the case with a step
	/// from and to the surface of the table.
	/// </summary>
	public class CaseTransition : MonoBehaviour
	{
		/// <summary>
		/// Current case status.
		/// </summary>
		public enum CaseState
		{
			/// <summary>
			/// Animation of visible appearance.
			/// </summary>
			ShowIn,
			/// <summary>
			/// Animation of visible disappearance.
			/// </summary>
			ShowOut,
			/// <summary>
			/// Animation of disappearance on the side.
			/// </summary>
			HideIn,
			/// <summary>
			/// Animation of appearance on the side.
			/// </summary>
			HideOut,
			/// <summary>
			/// Kейс полностью виден и работает.
			/// </summary>
			Visible,
			/// <summary>
			/// Кейс полностью скрыт и не работает.
			/// </summary>
			Hidden,
			/// <summary>
			/// Анимация начального присасывания.
			/// </summary>
			RestartStart,
			/// <summary>
			/// Анимация конечного отсасывания.
			/// </summary>
			RestartEnd,
			/// <summary>
			/// Неизвестное состояние.
			/// </summary>
			None
		}

		/// <summary>
		/// Cloud animation type.
		/// </summary>
		private enum CloudState
		{
			Show,
			Hide,
			RestartShow,
			RestartHide,
			CaseShow,
			None
		}

		[Tooltip("Transition game object")]
		[SerializeField]
		private GameObject m_transitionGameObject;
		[Header("Case animation")]
		[Tooltip("Case animator")]
		[SerializeField]
		private Animator m_caseAnimator;
		[Tooltip("Start hide animation clip")]
		[SerializeField]
		private AnimationClip m_caseHideInClip;
		[Tooltip("End hide animation clip")]
		[SerializeField]
		private AnimationClip m_caseHideOutClip;
		[Tooltip("Start show animation clip")]
		[SerializeField]
		private AnimationClip m_caseShowInClip;
		[Tooltip("End show animation clip")]
		[SerializeField]
		private AnimationClip m_caseShowOutClip;
		[Tooltip("Start restart animation clip")]
		[SerializeField]
		private AnimationClip m_restartInClip;
		[Tooltip("End restart animation clip")]
		[SerializeField]
		private AnimationClip m_restartOutClip;
		[Header("Clouds animation")]
		[Tooltip("Clouds animator")]
		[SerializeField]
		private Animator m_cloudsAnimator;
		[Tooltip("Clouds hide animation clip")]
		[SerializeField]
		private AnimationClip m_cloudsHideClip;
		[Tooltip("Clouds show animation clip")]
		[SerializeField]
		private AnimationClip m_cloudsShowClip;
		[Tooltip("Clouds show in case animation clip")]
		[SerializeField]
		private AnimationClip m_cloudsShowInCaseClip;
		[Tooltip("Clouds restart show in case animation clip")]
		[SerializeField]
		private AnimationClip m_cloudsRestartShowInCaseClip;
		[Tooltip("Clouds restart hide in case animation clip")]
		[SerializeField]
		private AnimationClip m_cloudsRestartHideInCaseClip;

		/// <summary>
		/// Текущее состояние эффекта анимации кейса.
		/// </summary>
		private CaseState m_state = CaseState.Hidden;

		/// <summary>
		/// Текущее состояние эффекта анимации кейса.
		/// </summary>
		public CaseState State
		{
			get { return m_state; }
		}

		/// <summary>
		/// Индикация исполняемого сейчас эффекта.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				// Any animation state counts as running; only the two resting states and None do
				// not.
				return State != CaseState.Visible && State != CaseState.Hidden && State != CaseState.None;
			}
		}

		/// <summary>
		/// Выполнить анимацию открытия кейса.
		/// </summary>
		/// <param name="onComplete">Действие, вызываемое после окончания эффекта.</param>
		/// <param name="delay">Задержка перед запуском анимации.</param>
		public void CaseOpen(Action onComplete = null, float delay = 0f)
		{
			if (!IsRunning)
			{
				StartAnimation(CaseState.ShowIn, CaseState.Visible, "ShowIn", CloudState.Hide, false, onComplete, delay);
			}
			else
			{
				Debug.LogError("An attempt to start the synchronization animation when it is already running");
			}
		}

		/// <summary>
		/// Выполнить анимацию показа кейса.
		/// </summary>
		public void CaseShow(Action onComplete = null, float delay = 0f)
		{
			if (!IsRunning)
			{
				StartAnimation(CaseState.ShowOut, CaseState.Hidden, "ShowOut", CloudState.CaseShow, true, onComplete, delay);
			}
			else
			{
				Debug.LogError("An attempt to start the synchronization animation when it is already running");
			}
		}

		/// <summary>
		/// Выполнить анимацию закрытия кейса.
		/// </summary>
		/// <param name="onComplete">Действие, вызываемое после окончания эффекта.</param>
		/// <param name="delay">Задержка перед запуском анимации.</param>
		public void CaseHide(Action onComplete = null, float delay = 0f)
		{
			if (!IsRunning)
			{
				StartAnimation(CaseState.HideOut, CaseState.Hidden, "HideOut", CloudState.Show, true, onComplete, delay);
			}
			else
			{
				Debug.LogError("An attempt to start the synchronization animation when it is already running");
			}
		}

		/// <summary>
		/// Выполнить анимацию сокрытия кейса.
		/// </summary>
		public void CaseClose(Action onComplete = null, float delay = 0f)
		{
			if (!IsRunning)
			{
				StartAnimation(CaseState.HideIn, CaseState.Visible, "HideIn", CloudState.Hide, false, onComplete, delay);
			}
			else
			{
				Debug.LogError("An attempt to start the synchronization animation when it is already running");
			}
		}

		/// <summary>
		/// Выполнить анимацию начала рестарта.
		/// </summary>
		/// <param name="onComplete">Действие, вызываемое после окончания эффекта.</param>
		/// <param name="delay">Задержка перед запуском анимации.</param>
		public void CaseRestartOpen(Action onComplete = null, float delay = 0f)
		{
			if (!IsRunning)
			{
				StartAnimation(CaseState.RestartStart, CaseState.Visible, "CaseRestartIn", CloudState.RestartHide, false, onComplete, delay);
			}
			else
			{
				Debug.LogError("An attempt to start the synchronization animation when it is already running");
			}
		}

		/// <summary>
		/// Выполнить анимацию окончания рестарта.
		/// </summary>
		/// <param name="onComplete">Действие, вызываемое после окончания эффекта.</param>
		/// <param name="delay">Задержка перед запуском анимации.</param>
		public void CaseRestartClose(Action onComplete = null, float delay = 0f)
		{
			if (!IsRunning)
			{
				StartAnimation(CaseState.RestartEnd, CaseState.Hidden, "CaseRestartOut", CloudState.RestartShow, true, onComplete, delay);
			}
			else
			{
				Debug.LogError("An attempt to start the synchronization animation when it is already running");
			}
		}

		/// <summary>
		/// Запустить анимацию перехода.
		/// </summary>
		/// <param name="startState">Стартовое состояние анимации кейса.</param>
		/// <param name="finishState">Конечное состояние анимации кейса.</param>
		/// <param name="triggerName">Имя триггера для анимации кейса.</param>
		/// <param name="cloudState">Анимация облаков.</param>
		/// <param name="hiddenOnFinish">Выключить игровой объект по завершении для высвобождения ресурсов.</param>
		/// <param name="onComplete">Действие, вызываемое после окончания эффекта.</param>
		/// <param name="delay">Задержка перед запуском анимации.</param>
		private void StartAnimation(CaseState startState, CaseState finishState, string triggerName, CloudState cloudState, bool hiddenOnFinish, Action onComplete = null, float delay = 0f)
		{
			// Each public entry point starts this only when nothing is running; a second request
			// while running is logged and dropped, not queued.
			m_transitionGameObject.SetActive(true);
			m_caseAnimator.SetTrigger(triggerName);
			m_state = startState;

			// Stays 0 when no cloud animation plays, so the total time then comes from the case
			// clip alone.
			float cloudLenght = 0f;

			if (cloudState != CloudState.None)
			{
				var cloudTrigger = GetCloudTrigger(cloudState);

				cloudLenght = GetCloudAnimationLenght(cloudState);
				m_cloudsAnimator.SetTrigger(cloudTrigger);

				// Among the transitions ending Hidden, only the HideOut one zooms the camera out;
				// every Visible finish zooms in.
				if (finishState == CaseState.Hidden)
				{
					if (triggerName == "HideOut")
					{
						CloudsOutZoom(cloudLenght);
					}
				}
				else if (finishState == CaseState.Visible)
				{
					CloudsInZoom(cloudLenght);
				}
			}

			// Windows are locked for the Visible finish here and unlocked only after a transition
			// ending Hidden, so Lock and Unlock calls pair across separate transitions.
			if (finishState == CaseState.Visible)
			{
				WindowsLocker.Lock(0);
			}
			
			var caseTransitionTime	= GetCaseAnimationTime(startState);
			// Completion waits for the longer of the case and cloud clips plus the delay. For
			// example, clips of 1.2 and 1.5 seconds with a delay of 0.5 finish after 2.0 seconds.
			var time				= Math.Max(caseTransitionTime, cloudLenght);
			Tween.Delay(delay + time, () =>
			{
				if (hiddenOnFinish)
					m_transitionGameObject.SetActive(false);

				if (finishState == CaseState.Hidden)
				{
					WindowsLocker.Unlock();
				}
				
				// The state switches to its final value only on completion, so IsRunning stays
				// true for the whole duration.
				m_state = finishState;
				if (onComplete != null)
				{
					onComplete();
				}
			}).Start();
		}

		/// <summary>
		/// Увеличить до крайнего приближения и переместить в указанную
		/// позицию для приближения.
		/// </summary>
		/// <param name="maxTime">Максимальное время.</param>
		private void CloudsInZoom(float maxTime)
		{
			var timeLimit		= 0.1f;
			var map				= Main.Instance.map;
			map.mapPanZoom.ZoomTo(map.mapPanZoom.pinchMax, Vector2.zero, maxTime, timeLimit);
		}
		
		/// <summary>
		/// Плавно отдалиться до дефолтного приближения.
		/// </summary>
		/// <param name="maxTime">Максимальное время.</param>
		private void CloudsOutZoom(float maxTime)
		{
			var timeLimit		= 0.1f;
			var map				= Map.Map.Instance;
			var isBroken		= map.IsTownBroken;

			// Snaps to the closest zoom first so the zoom-out starts from the same point as the
			// cloud zoom-in left it.
			map.mapPanZoom.SetPinch(map.mapPanZoom.pinchMax);

			var locationsManager	= GameQuestsSingleton.Instance.GameLocationsManager;
			IQuestObject questObject = null;
			Vector2 position;
			float	pinch;
			float	time;
			if (Tutorial.IsTutorialActive(Tutorial.Type.MapIntro))
			{
				position	= map.Cell2WorldPosition(42, 64);
				pinch		= 4.5f;
				time		= 7.0f;
			}
			else if (Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback))
			{
				position	= map.Cell2WorldPosition(42, 64);
				pinch		= 4.5f;
				time		= 7.0f;
			}
			else if (Tutorial.IsTutorialActive(Tutorial.Type.FirstQuestNew))
			{
				position	= GameQuestsSingleton.Instance.QuestsManager.GetCurrentQuestObjectPosition(out questObject);
				// Zooms to 55 percent of the way from pinchMin to pinchMax, ending 0.5 seconds
				// before the clouds clip ends.
				pinch		= Mathf.Lerp(map.mapPanZoom.pinchMin, map.mapPanZoom.pinchMax, 0.55f);
				time		= maxTime - 0.5f;
			}
			else
			{
				position	= GameQuestsSingleton.Instance.QuestsManager.GetCurrentQuestObjectPosition(out questObject);
				pinch		= Mathf.Lerp(map.mapPanZoom.pinchMin, map.mapPanZoom.pinchMax, 0.55f);
				time		= maxTime - 0.5f;
			}
			position += GameConfig.CloudsOutOffsetPosition;

			// Skipped when a zoom-to tween is already running, so the two zooms do not compete.
			if (!Tween.IsRunning("zoom-to"))
			{
				if (!isBroken)
				{
					map.mapPanZoom.LongZoomTo(pinch, position, time, timeLimit);
				}
				else
				{
					var manager		= GameQuestsSingleton.Instance.QuestsManager;
					var currentQuest = manager.CurrentQuest;
					map.mapPanZoom.ZoomTo(pinch, position, time, timeLimit).OnComplete(() =>
					{
						map.m_HUD.Activate();
						map.TryToFollowQuestObject(currentQuest, questObject);
					});
				}
			}
		}

		/// <summary>
		/// Получить имя триггера в зависимости от типа анимации.
		/// </summary>
		/// <param name="state">Состояние анимации.</param>
		/// <returns>Имя для анимации облаков.</returns>
		private static string GetCloudTrigger(CloudState state)
		{
			if (state == CloudState.Show)
			{
				return "TransitionShow";
			}
			else if (state == CloudState.Hide)
			{
				return "TransitionHide";
			}
			else if (state == CloudState.RestartHide)
			{
				return "TransitionHide_restart";
			}
			else if (state == CloudState.RestartShow)
			{
				return "TransitionShow_restart";
			}
			else if (state == CloudState.CaseShow)
			{
				return "TransitionShow_openCase";
			}

			// Only None reaches this; StartAnimation filters it out before calling.
			throw new Exception("Error type cloud animation");
		}

		/// <summary>
		/// Получить длительность анимации в секундах.
		/// </summary>
		/// <param name="state">Состояние анимации.</param>
		/// <returns>Длительность анимации.</returns>
		private float GetCloudAnimationLenght(CloudState state)
		{
			if (state == CloudState.Show)
			{
				return m_cloudsShowClip.length;
			}
			else if (state == CloudState.Hide)
			{
				return m_cloudsHideClip.length;
			}
			else if (state == CloudState.RestartHide)
			{
				return m_cloudsRestartHideInCaseClip.length;
			}
			else if (state == CloudState.RestartShow)
			{
				return m_cloudsRestartShowInCaseClip.length;
			}
			else if (state == CloudState.CaseShow)
			{
				return m_cloudsShowInCaseClip.length;
			}

			throw new Exception("Error type cloud animation");
		}

		/// <summary>
		/// Длительность анимации кейса.
		/// </summary>
		private float GetCaseAnimationTime(CaseState caseState)
		{
			if (caseState == CaseState.HideIn)
			{
				return m_caseHideInClip.length;
			}
			else if (caseState == CaseState.HideOut)
			{
				return m_caseHideOutClip.length;
			}
			else if (caseState == CaseState.ShowIn)
			{
				return m_caseShowInClip.length;
			}
			else if (caseState == CaseState.ShowOut)
			{
				return m_caseShowOutClip.length;
			}
			else if (caseState == CaseState.RestartStart)
			{
				return m_restartInClip.length;
			}
			else if (caseState == CaseState.RestartEnd)
			{
				return m_restartOutClip.length;
			}

			// Visible, Hidden and None have no clip and give 0 seconds, so timing then depends on
			// the clouds alone.
			Debug.LogError("Не определенный тип эффекта");
			return 0;
		}
	}
}

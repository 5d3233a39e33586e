/*
 * Slides a HUD element along one axis for 0.45 seconds and yields until that time has passed, so
 * callers can chain it inside their own coroutines. Each of the three public coroutines gets a
 * target coordinate from the shared UguiHud and hands it to one private routine, started on the
 * hud's coroutine host. For the two root sides, raycasts on the element's CanvasGroup are turned
 * off during the move and turned back on when the tween finishes. The switch variant first asks
 * the hud to create a position for the element from the given side, and only then reads it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Game.Windows.UnityGui
{
	public class HudElementSmoothSwitcher
	{
		private UguiHud m_Hud;

		public HudElementSmoothSwitcher(UguiHud hud)
		{
			m_Hud = hud;
		}

		/// <summary>
		/// Passing despiteHud as true skips the shown-hud branch, so the position always comes from
		/// the single-argument GetHUDPosition, whatever IsHudShown says.
		/// </summary>
		public IEnumerator SmoothlyRevealHudElement(GameObject hudElement, TutorialArrow.Side sideToRevealFrom, Action onStartAction = null, Action onFinishAction = null, bool despiteHud = false)
		{
			float movePosition = 0;

			// if hud shown, move element to pre hiding position
			if (m_Hud.IsHudShown && !despiteHud)
				movePosition = m_Hud.GetHUDPosition(hudElement, true);
			// if hud is hide, move element outside##
			else
				movePosition = m_Hud.GetHUDPosition(hudElement);

			// Nested through m_Hud.StartCoroutine, so the caller resumes only after the private
			// routine's wait has ended.
			yield return m_Hud.StartCoroutine(SmoothlySwitchHudElementToPosition(hudElement, sideToRevealFrom, movePosition, onStartAction, onFinishAction));
		}

		public IEnumerator SmoothlyHideHudElement(GameObject hudElement, TutorialArrow.Side sideToHideTo, Action onStartAction = null, Action onFinishAction = null)
		{
			// Unlike the reveal, this always reads the true variant of GetHUDPosition, whether or
			// not the hud is shown.
			var movePosition = m_Hud.GetHUDPosition(hudElement, true);

			yield return m_Hud.StartCoroutine(SmoothlySwitchHudElementToPosition(hudElement, sideToHideTo, movePosition, onStartAction, onFinishAction));
		}

		public IEnumerator SmoothlySwitchHudElement(GameObject hudElement, TutorialArrow.Side sideToRevealFrom, Action onStartAction = null, Action onFinishAction = null)
        {
				// Called with the side before either GetHUDPosition branch reads the element's
				// target.
				m_Hud.CreateHUDPosition(hudElement, sideToRevealFrom);
				float movePosition = 0;

				// if hud shown, move element to pre hiding position
				if (m_Hud.IsHudShown)
					movePosition = m_Hud.GetHUDPosition(hudElement, true);
			   else
				// if hud is hide, move element outside##
				movePosition = m_Hud.GetHUDPosition(hudElement);

				yield return m_Hud.StartCoroutine(SmoothlySwitchHudElementToPosition(hudElement, sideToRevealFrom, movePosition, onStartAction, onFinishAction));
		}

		private IEnumerator SmoothlySwitchHudElementToPosition(GameObject hudElement, TutorialArrow.Side sideToRevealFrom, float movePosition, Action onStartAction = null, Action onFinishAction = null, bool despiteHud = false)
		{
			// The element's transform must be a RectTransform, or this cast throws
			// InvalidCastException.
			var rectTransform = (RectTransform)hudElement.transform;

			const float revealTime = 0.45f;

			CanvasGroup canvasGroup = null;

			// Only RigthRoot and TopRoot use the CanvasGroup, so elements switched from those
			// sides must carry one.
			if (sideToRevealFrom == TutorialArrow.Side.RigthRoot || sideToRevealFrom == TutorialArrow.Side.TopRoot)
			{
				canvasGroup = rectTransform.GetComponent<CanvasGroup>();
				canvasGroup.blocksRaycasts = false;
			}

			// RigthRoot moves on x and TopRoot on y; a side that matches neither block moves
			// nothing, but the wait below still runs.
			if (sideToRevealFrom == TutorialArrow.Side.Left || sideToRevealFrom == TutorialArrow.Side.Right || sideToRevealFrom == TutorialArrow.Side.RigthRoot)
			{				
				// movePosition is the x target here, and QuadraticOut slows the element as it
				// nears that target.
				Tween.Move(hudElement, revealTime).ToX(movePosition).Ease(Tween.EaseType.QuadraticOut).
					OnStart(() =>
					{
						onStartAction?.Invoke();
					}).
					OnFinal(() =>
					{
						// canvasGroup stays null for Left and Right, so only the root sides get
						// raycasts restored here.
						if(canvasGroup != null)
							canvasGroup.blocksRaycasts = true;
						onFinishAction?.Invoke();
					}).
					RealTime.Start();
			}

			if (sideToRevealFrom == TutorialArrow.Side.Top || sideToRevealFrom == TutorialArrow.Side.Bottom || sideToRevealFrom == TutorialArrow.Side.TopRoot)
			{
				Tween.Move(hudElement, revealTime).ToY(movePosition).Ease(Tween.EaseType.QuadraticOut).
					OnStart(() =>
					{
						onStartAction?.Invoke();
					}).
					OnFinal(()=>
					{
						if (canvasGroup != null)
							canvasGroup.blocksRaycasts = true;
						onFinishAction?.Invoke();
					}).
                    RealTime.Start();
			}

			// The routine waits a fixed span equal to the tween length instead of tracking the
			// tween, while onFinishAction comes from the tween's final callback, not from this
			// wait.
			yield return new WaitForSeconds(revealTime);
		}
	}
}

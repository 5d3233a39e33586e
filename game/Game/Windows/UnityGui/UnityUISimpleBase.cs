/*
 * Base behaviour for simple UI controls. StartEvents runs a click's effects in a fixed order:
 * sound, FSM operation, then the extra action. The pointer handlers show a delayed, localized
 * hover tooltip. Subclasses hook their own trigger by overriding StartInitialization, which Awake
 * calls once. The tooltip is one shared HUD object that each control reparents under itself when
 * showing it.
 */
namespace Game.Windows.UnityGui
{
	using I2.Loc;
	using Map;
	using Map.Minions;
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.EventSystems;

	public class UnityUISimpleBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IEventSystemHandler
	{
		[Tooltip("Название звукового файла, который будет воспроизведён по нажатию на кнопку.")]
		public string SoundOnClick;

		[Tooltip("FSM некоторого окна.\n\nНазначать данное поле нужно только в том случае, если окно с указанным в поле FSM созданно и находится в сцене. В противном случае, событие посылаемое в FSM не выполнится.")]
		public WindowAnimationController Fsm;

		[Tooltip("Имя события, которое будет отправлено в FSM по нажатию на кнопку.")]
		public string FsmEventName;

		[Tooltip("Имя окна (префаба), которое следует открыть, по нажатию на кнопку.\n\nЕсли окно отсутствует в сцене, то оно создасться по указанному имени.")]
		public string WindowName;

		[Tooltip("Дополнительное действие. Выполняется после того, как выполнится/не выполнится посыл сообщения в FSM.\n\nНазначаеться через код. Если доп. действие не назначено, оно не выполнится.")]
		public Action NotFsmAction;

		[Header("Tooltip")]
		[SerializeField]
		private bool m_IsNeedToolTip;

		/// <summary>
		/// Stays non-null from pointer enter until pointer exit, even after the coroutine has
		/// finished, so a second enter without an exit does not start another delay.
		/// </summary>
		private Coroutine m_ToolTipCoroutine;

		[SerializeField]
		private UnityUISimpleBase.Operation m_Operation = UnityUISimpleBase.Operation.Hide;

		/// <summary>
		/// Whole seconds to hover before the tooltip shows.
		/// </summary>
		[SerializeField]
		private int m_ToolTipDelay = 2;

		[SerializeField]
		private float m_ToolTipOffsetFromButton;

		[SerializeField]
		private string m_toolTipLocalizationText;

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (this.m_IsNeedToolTip && m_ToolTipCoroutine == null)
			{
				m_ToolTipCoroutine = base.StartCoroutine(this.DelayAndShowToolTip(this.m_ToolTipDelay));
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (!this.m_IsNeedToolTip)
			{
				return;
			}
			// A visible tooltip means the delay already finished and only hiding is needed;
			// otherwise the pending delay is cancelled.
			if (Singleton<global::Map.Map>.Instance.m_HUD.m_ToolTip.IsVisiable)
			{
				Singleton<global::Map.Map>.Instance.m_HUD.m_ToolTip.Hide();
			}
			else
			{
				base.StopCoroutine(this.m_ToolTipCoroutine);
			}
			this.m_ToolTipCoroutine = null;
		}

		private void Awake()
		{
			this.StartInitialization();
		}

		protected virtual void StartInitialization()
		{
		}

		public virtual void StartEvents()
		{
			if (!string.IsNullOrEmpty(this.SoundOnClick))
			{
				SoundManager.PlaySFX(this.SoundOnClick, false, 0f, 3.40282347E+38f, 3.40282347E+38f, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
			}
			// With neither an event name nor an extra action, only a warning is logged; the click
			// sound has already played.
			if (string.IsNullOrEmpty(this.FsmEventName) && this.NotFsmAction == null)
			{
				Debug.LogWarning("Действие по кнопке на назначено!");
				return;
			}
			// The event name is only checked for emptiness; m_Operation decides what is done.
			if (!string.IsNullOrEmpty(this.FsmEventName))
			{
				if (this.Fsm == null && !string.IsNullOrEmpty(this.WindowName))
				{
					// The found controller is stored in Fsm, so later clicks reuse it.
					this.Fsm = DialogsManager.GetWindowFSMUnityUI(this.WindowName, string.Empty);
				}
				if (this.Fsm != null)
				{
					switch (this.m_Operation)
					{
					case UnityUISimpleBase.Operation.Show:
						this.Fsm.Show(0.43f);
						break;
					case UnityUISimpleBase.Operation.Hide:
						this.Fsm.Hide(false, true);
						break;
					// Parent replaces Fsm with the nearest controller on this object or its
					// parents and shows it; this branch still needs Fsm to be non-null beforehand.
					case UnityUISimpleBase.Operation.Parent:
						this.Fsm = base.transform.GetComponentInParent<WindowAnimationController>();
						this.Fsm.Show(0.43f);
						break;
					}
				}
			}
			Singleton<CharacterPhrasesManager>.Instance.ForceShutUp();
			if (this.NotFsmAction != null)
			{
				this.NotFsmAction();
			}
		}

		public static void SetActiveButtons(bool isActive, params UnityUISimpleBase[] unityUiSimple)
		{
			UnityUISimpleBase[] array = unityUiSimple;
			foreach (UnityUISimpleBase unityUISimpleBase in array)
			{
				unityUISimpleBase.gameObject.SetActive(isActive);
			}
		}

		private IEnumerator DelayAndShowToolTip(int delay)
		{
			yield return new WaitForSeconds((float)delay);
			ToolTip toolTip = Singleton<global::Map.Map>.Instance.m_HUD.m_ToolTip;
			// The shared tooltip is reparented here, then shown at (offset, 0, 0) with the
			// translation of the m_toolTipLocalizationText term.
			toolTip.transform.SetParent(base.transform);
			Vector3 toolTipPosition = toolTip.transform.position;
			toolTipPosition = Vector3.zero;
			Singleton<global::Map.Map>.Instance.m_HUD.m_ToolTip.Show(new Vector3(toolTipPosition.x + this.m_ToolTipOffsetFromButton, toolTipPosition.y, toolTipPosition.z), LocalizationManager.GetTermTranslation(this.m_toolTipLocalizationText, true, 0, true, false, null, null));
			yield break;
		}

		public enum Operation
		{
			Show,
			Hide,
			Parent
		}
	}
}

/*
 * EnergyCounter reports the player's current energy, and EnergyTimerCounter shows the time left
 * until energy recovers. The timer counter subscribes to EnergyTimer unless energy is full and not
 * infinite, then formats the seconds it gets on each tick. Once energy is full and not infinite,
 * it unsubscribes and hides through its Animator. When the timer reports zero, or Init finds
 * energy full, Update plays a short pulse on the label: it scales up on a value change and back to
 * 1 once the value holds.
 */
using Game;
using Game.Windows.UnityGui;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Map
{
	public class EnergyCounter : Counter
	{
		protected override int GetValue()
		{
			return State.player.energyState.GetCurrentEnergy();
		}
	}

	public class EnergyTimerCounter : MonoBehaviour, ITimerObserverSubject
	{
		/// <summary>
		/// Где отображать данные
		/// </summary>
		[Tooltip("Лейбл для форматирования ")] public Text m_label;

		public GameObject InfinityIcon;
		public GameObject LifeButtonPlus;
		/// <summary>
		/// Скорость изменения старого значения на новое
		/// </summary>
		[Tooltip("Скорость изменения старого значения на новое")] public float m_speed = 10f;

		/// <summary>
		/// Усиление в тексте при изминении значения
		/// </summary>
		[Tooltip("Увеличение текста при изменении значения")] public float m_scale = 1.5f;

		/// <summary>
		/// Время востановления после увеличения текста
		/// </summary>
		[Tooltip("Время востановления после увеличения")] public float m_scaleTime = 0.5f;

		private float m_Value = float.MinValue;

		/// <summary>
		/// Starts at int.MinValue so the first real value always counts as a change.
		/// </summary>
		private int currentValue = int.MinValue;

		private bool m_Scaled;
		
		private bool m_IsUpdating;

		private Tween.Base tween;

		private Animator m_AlphaAnimator;

		private int GetValue()
		{
			return State.player.energyState.TimeLeftToZero();
		}

		private void Update()
		{
			if (m_IsUpdating)
			{
				int newValue = GetValue();
				if (currentValue != newValue)
				{
					// The tween check lets only one scale tween run at a time.
					if (tween == null && m_label != null)
					{
						tween = Tween.Scale(m_label, m_scaleTime).To(m_scale, m_scale).OnComplete(delegate()
						{
							tween = null;
							m_Scaled = true;
						}).Start();
					}
					currentValue = newValue;
				}
				else if (m_Scaled && tween == null)
				{
					// Example: UpdateTimer(0) sets m_IsUpdating. The next frame sees a new value
					// and scales the label to m_scale over m_scaleTime; once the value holds, it
					// scales back to 1 and stops updating.
					tween = Tween.Scale(m_label, m_scaleTime).To(1f, 1f).OnComplete(delegate()
					{
						tween = null;
						m_Scaled = false;
						m_IsUpdating = false;
					}).Start();
				}
				
			}
		}

		private void OnEnable()
		{
			// The Animator must be fetched before Init, which sets its triggers.
			m_AlphaAnimator = GetComponent<Animator>();
			Init();
		}

		public void Init()
		{
			SetInfinityIcon(State.player.energyState.IsEnergyInfinity);
			if (State.player.energyState.IsEnergyFull && !State.player.energyState.IsEnergyInfinity)
			{
				EnergyTimer.Instance.Unsubscribe(this);
				m_IsUpdating = true;
				tween = null;
				m_Value = this.GetValue();
				if (m_label != null)
					m_label.transform.localScale = Vector3.one;
				m_AlphaAnimator.SetTrigger("Hide");
				currentValue = Mathf.RoundToInt(m_Value);
				m_Scaled = false;
			}
			else
			{
				if (!EnergyTimer.Instance.IsSubscribed(this))
					EnergyTimer.Instance.Subscribe(this);
				m_IsUpdating = false;
				m_AlphaAnimator.SetTrigger("Show");
			}
		}


		public void UpdateTimer(int seconds)
		{
			m_label.text = RenvevoAdapter.LeftTimeToString(seconds);
			if (seconds == 0)
				m_IsUpdating = true;
			if (State.player.energyState.IsEnergyFull && !State.player.energyState.IsEnergyInfinity)
			{
				EnergyTimer.Instance.Unsubscribe(this);
				m_AlphaAnimator.SetTrigger("Hide");
				SetInfinityIcon(false);
			}
		}

		private void SetInfinityIcon(bool visible)
		{
			// Shows exactly one of the infinity icon and the plus button.
			InfinityIcon.SetActive(visible);
			LifeButtonPlus.SetActive(!visible);
		}
	}
}

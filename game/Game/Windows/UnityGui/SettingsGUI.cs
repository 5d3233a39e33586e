/*
 * Binds the music, sound-effect and vibration slider/toggle pairs to the stored sound settings. On
 * Start each pair gets a ToggleSliderController seeded with the state read from SoundController
 * and a callback. Each callback flips the matching local flag and writes it back, so the local
 * flags must start equal to the stored state for the two to stay in step.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Windows.UnityGui.Components;

namespace Game.Windows.UnityGui
{
	/// <summary>
	/// Окно настройки звукв.
	/// </summary>
	public class SettingsGUI : MonoBehaviour
	{
		[Tooltip("Слайдер музыки.")]
		[SerializeField]
		private Slider m_musicSlider;

		[Tooltip("Тогл музыки.")]
		[SerializeField]
		private Toggle m_musicToggle;

		[Tooltip("Слайдер звуков.")]
		[SerializeField]
		private Slider m_sfxSlider;

		[Tooltip("Тогл звуков.")]
		[SerializeField]
		private Toggle m_sfxToggle;

		[Tooltip("Слайдер вибрации.")]
		[SerializeField]
		private Slider m_VibrationSlider;

		[Tooltip("Тогл вибрации.")]
		[SerializeField]
		private Toggle m_VibrationToggle;

		/// <summary>
		/// The serialized defaults are overwritten in Init by the values read from SoundController.
		/// </summary>
		[Tooltip("Отображает состояние музыки (включена/выключена).")]
		[SerializeField]
		private bool m_IsMusicMuted = false;

		[Tooltip("Отображает состояние звуков (включена/выключена).")]
		[SerializeField]
		private bool m_IsSfxMuted = false;

		[Tooltip("Отображает состояние вибрации (включена/выключена).")]
		[SerializeField]
		private bool m_IsVibrationDisable = false;

		private ToggleSliderController m_musicController;

		private ToggleSliderController m_sfxController;

		private ToggleSliderController m_VibrationController;

		#region Initialization

		/// <summary>
		/// Инициализация.
		/// </summary>
		private void Init()
		{
			// Each state is read before its controller is built, so Init receives the current
			// value to show.
			m_IsMusicMuted = SoundController.isMusicMuted();
			m_musicController = new ToggleSliderController(m_musicSlider, m_musicToggle, ChangeMusic);
			m_musicController.Init(m_IsMusicMuted);

			m_IsSfxMuted = SoundController.isSfxMuted();
			m_sfxController = new ToggleSliderController(m_sfxSlider, m_sfxToggle, ChangeSfx);
			m_sfxController.Init(m_IsSfxMuted);

			m_IsVibrationDisable = SoundController.isVibrationDisable();
			m_VibrationController = new ToggleSliderController(m_VibrationSlider, m_VibrationToggle, ChangeVibration);
			m_VibrationController.Init(m_IsVibrationDisable);
		}

		private void Start()
		{
			Init();
		}
		#endregion

		/// <summary>
		/// Изменить состояние музыки.
		/// </summary>
		private void ChangeMusic()
		{
			// The callback takes no value, so the new state comes from negating the cached flag;
			// e.g. stored muted = false, the first call sets true and mutes, the second call
			// unmutes.
			m_IsMusicMuted = !m_IsMusicMuted;

			SoundController.MuteMusic(m_IsMusicMuted);
			Debug.Log("isMusicMute: " + m_IsMusicMuted);
		}

		/// <summary>
		///  Изменить состояние звуков
		/// </summary>
		private void ChangeSfx()
		{
			m_IsSfxMuted = !m_IsSfxMuted;
			SoundController.MuteSfx(m_IsSfxMuted);
			Debug.Log("isSfxMute: " + m_IsSfxMuted);
		}
		
		/// <summary>
		///  Изменить состояния вибрации
		/// </summary>
		private void ChangeVibration()
		{
			m_IsVibrationDisable = !m_IsVibrationDisable;
			SoundController.DisableVibration(m_IsVibrationDisable);
			Debug.Log("m_IsVibrationDisable: " + m_IsVibrationDisable);
		}

	}
}

/*
 * Loading screen that shows a random localized tip and a progress bar. Progress maps a 0 to 1 load
 * value onto the upper half of the bar: a clamped 0.4 sets the slider to 0.7, and the label reads
 * "40 %". SelfDelete destroys the screen and then unloads the background texture.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour
{
	[SerializeField]
	[Tooltip("tip of a day")]
	private Text m_tipOfDayLabel;

	[SerializeField]
	[Tooltip("Progress label")]
	private Text m_progressLabel;

	[SerializeField]
	[Tooltip("Progress label")]
	private Slider m_progress;

	[SerializeField]
	[Tooltip("Background")]
	private Image m_background;

	private void Start()
	{
		m_progress.gameObject.SetActive(true);
		m_progressLabel.gameObject.SetActive(true);
		Progress = 0f;
		// Integer Random.Range excludes its upper bound, so tip terms 0 to 13 can be chosen.
		m_tipOfDayLabel.text = LocalizationManager.GetTermTranslation("splash_screen_tip_" + Random.Range(0, 14));
		// Overwrites the "0 %" label that the Progress assignment above just wrote.
		m_progressLabel.text = "50%";
	}

	public float Progress
	{
		set
		{
			if (m_progress == null)
			{
				return;
			}
			float progress = Mathf.Clamp01(value);
			m_progress.value = 0.5f + progress / 2f;
			m_progressLabel.text = string.Format("{0} %", Mathf.RoundToInt(progress * 100f));
		}
	}

	public void SelfDelete()
	{
		Image component = m_background.GetComponent<Image>();
		// The texture is read before the object is destroyed so that it can still be unloaded
		// afterwards.
		Texture mainTexture = component.mainTexture;
		Object.Destroy(gameObject);
		Resources.UnloadAsset(mainTexture);
	}

	public void ReplaceBackground(Sprite bgSprite)
	{
		Image component = m_background.GetComponent<Image>();
		component.sprite = bgSprite;
	}
}

/*
 * Exposes a mask rect and toggles a tutorial object on or off through EnableTutorFor and
 * DisableTutorFor.
 */
using UnityEngine;

public class TutorialElement : MonoBehaviour
{
	[SerializeField]
	private RectTransform m_RectMask;
	[SerializeField]
	private GameObject m_TutorialElement;

	public RectTransform GetMaskRect()
	{
		return this.m_RectMask;
	}

	public void EnableTutorFor()
	{
		this.m_TutorialElement.SetActive(true);
	}

	public void DisableTutorFor()
	{
		this.m_TutorialElement.SetActive(false);
	}
}

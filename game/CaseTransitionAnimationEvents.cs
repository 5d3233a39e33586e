using UnityEngine;

/// <summary>
/// Animation events methods for case transition.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CaseTransitionAnimationEvents : MonoBehaviour
{
	/// <summary>
	/// После окончания анимации показа кейса.
	/// </summary>
	private void OnCaseShowAnimationFinished() { }

	/// <summary>
	/// После окончания анимации скрытия кейса.
	/// </summary>
	private void OnCaseHideAnimationFinished() { }
}

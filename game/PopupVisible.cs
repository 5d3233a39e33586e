using uGui;
using UnityEngine;

/// <summary>
/// Links a popup's on-screen visibility to the HUD follow button. Unity calls OnBecameInvisible and
/// OnBecameVisible for a Renderer on the same object. Off screen, the follow button tracks the
/// object with the configured type; back on screen, tracking stops and an activation animation
/// plays when particles are enabled. SetType should be called before the popup first leaves the
/// screen.
/// </summary>
public class PopupVisible : MonoBehaviour
{
    public Animator _activateAnimator;

    [SerializeField] 
    private bool ShowParticles;
    
    /// <summary>
    /// Until SetType is called this holds the enum's default value.
    /// </summary>
    private FollowButtonLogic.FollowingButtonType m_PopupType;

    /// <summary>
    /// Lets the long activation trigger play only on the first visible event that has particles
    /// enabled.
    /// </summary>
    private bool _isFirstShow = true;
    public void SetType(FollowButtonLogic.FollowingButtonType popupType)
    {
        m_PopupType = popupType;
    }

    public void SetShowParticles(bool show)
    {
        ShowParticles = show;
    }

    private void OnBecameInvisible()
    {
        Singleton<Map.Map>.Instance.m_HUD.FollowButton.StartFollowing(gameObject, m_PopupType);
    }

    private void OnBecameVisible()
    {
        Singleton<Map.Map>.Instance.m_HUD.FollowButton.StopFollowing();
        
        if (!ShowParticles)
        {
            // With particles off, the animator object is hidden, and the first-show flag is left
            // unchanged.
            _activateAnimator.gameObject.SetActive(false);
            return;
        }
        _activateAnimator.gameObject.SetActive(true);
        if (_isFirstShow)
        {
            _isFirstShow = false;
            _activateAnimator.SetTrigger("popup_activ_up_long");
        }
        else
        {
            _activateAnimator.SetTrigger("popup_activ_up");
        }
    }
}

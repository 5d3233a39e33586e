using UnityEngine;
using System;

/// <summary>
/// Drives a dialog window through show and hide states and raises the start/end events only while
/// the state still matches, so an interrupted animation never reports the wrong outcome.
/// </summary>
public class WindowAnimationController : MonoBehaviour
{
	#region nested classes
	/// <summary>
	/// Starts as Hide, so calling Hide before any Show does nothing.
	/// </summary>
	enum AnimationState
	{
		None,
		Hide,
		StartHide,
		StartShow,
		Show
	}
	#endregion

	#region public properties
	[UnityEngine.Tooltip("кидаем сюда само окно")]
	[UnityEngine.SerializeField] GameObject window;
	#endregion

	#region public methods
	public Action OnStartShowWindow { get; set; }
	public Action OnEndShowWindow { get; set; }
	public Action OnStartHideWindow { get; set; }
	public Action OnEndHideWindow { get; set; }

    /// <summary>
    /// Fade is passed on as the screen lock value. Calling Show again while showing or shown does
    /// nothing.
    /// </summary>
    public virtual void Show(float Fade = 0.43f)
	{
		if(_currentAnimationState == AnimationState.StartShow
			|| _currentAnimationState == AnimationState.Show)
			return;
		
		if(animator == null)
		{
			Debug.LogException(new NullReferenceException(string.Format("Аниматор не найден на окне {0}.",gameObject.name)));
			return;
		}

		// The state must be set before the call below, because that method only fires
		// OnStartShowWindow while the state is StartShow.
		_currentAnimationState = AnimationState.StartShow;
		StartShowWindowAnimation();

		// Reports the opening before the window is activated and the show trigger is set.
		DialogsManager.OnSomeWindowOpened(gameObject);

		// Установка окна в активное состояние.
		window.SetActive(true);

		// Проигрывание анимации показа окна.
		animator.SetTrigger("ShowWindow");

		TouchLocker.Lock(Fade);
	}

	/// <summary>
	/// Unlock is passed to TouchLocker.Unlock. needUnlcok set to false leaves the lock untouched.
	/// </summary>
	public virtual void Hide(bool Unlock = false, bool needUnlcok = true)
	{
		if(_currentAnimationState == AnimationState.StartHide
			|| _currentAnimationState == AnimationState.Hide)
			return;
		
		if(animator == null)
		{
			Debug.LogException(new NullReferenceException(string.Format("Аниматор не найден на окне {0}.",gameObject.name)));
			return;
		}
		
		// The state is set first, because StartHideWindowAnimation only raises its event while the
		// state is StartHide.
		_currentAnimationState = AnimationState.StartHide;
		StartHideWindowAnimation();

		// Если у аниматора нет контроллера, то окно скрывается сразу.
		if(animator.runtimeAnimatorController == null)
		{
			HideWindowOnScene();
		}

		// Проигрывание анимации скрытия окна.
		animator.SetTrigger("HideWindow");

		if(needUnlcok)
		{
			TouchLocker.Unlock(Unlock);
		}
	}

	public Transform GetWindowTransform()
	{
		return window.transform;
	}

    public bool isActiveWindow()
    {
        return window.activeInHierarchy;
    }

	/// <summary>
	/// Public, but it does nothing unless a hide is in progress.
	/// </summary>
	public void StartHideWindowAnimation()
	{
		if(_currentAnimationState != AnimationState.StartHide)
			return;
		
		if(OnStartHideWindow != null)
			OnStartHideWindow();
	}
	#endregion

	#region private properties
	private Animator animator;
	/// <summary>
	/// Matches the window being deactivated in Awake.
	/// </summary>
	private AnimationState _currentAnimationState = AnimationState.Hide;
	#endregion

	#region private methods
	void Awake ()
	{
		animator = GetComponent<Animator>();

		// The window begins hidden, in line with the Hide starting state.
		GetWindowTransform().gameObject.SetActive(false);
	}

	/// <summary>
	/// Does nothing if a Show has started since the hide began, so a reopened window is not hidden.
	/// </summary>
	private void EndHideWindowAnimation()
	{
		if(_currentAnimationState != AnimationState.StartHide)
			return;
		
		_currentAnimationState = AnimationState.Hide;
		
		if(OnEndHideWindow != null)
			OnEndHideWindow();

		// Скрывает окно на сцене.
		HideWindowOnScene();
	}

	private void StartShowWindowAnimation()
	{
		if(_currentAnimationState != AnimationState.StartShow)
			return;
		
		if(OnStartShowWindow != null)
			OnStartShowWindow();
	}

	/// <summary>
	/// Метод вызывается в окончании анимации показа окна.
	/// Поскольку анимация показа и скрытия могут
	/// прерывать друг друга, событие окончания показа
	/// вызывается с учетом состояния окна.
	/// </summary>
	public void EndShowWindowAnimation()
	{
		// Если состояние окна не является состоянием StartShow
		// то, вероятее всего, сейчас идет скрытие окна.
		// В этом случае действие отменяется, чтобы не
		// сообщить о показе скрытого окна.
		if(_currentAnimationState != AnimationState.StartShow)
			return;
		
		if(OnEndShowWindow != null)
			OnEndShowWindow();
	}

	/// <summary>
	/// Скрытие окна на сцене. При этом вызывается событие
	/// закрытия окна для того, чтобы узнать какое окно
	/// закрылось.
	/// </summary>
	private void HideWindowOnScene()
	{
		GetWindowTransform().gameObject.SetActive(false);
		// Reports the component's object name, not the window's name.
		DialogsManager.OnSomeWindowClosed(name);
	}
	#endregion
}

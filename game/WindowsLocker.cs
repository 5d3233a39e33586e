/*
 * Blocks input with a full-screen singleton Image overlay while any lock is held. A static counter
 * nests locks: only the first Lock shows the overlay, and it hides again when Unlocks bring the
 * count to zero or a forced Unlock resets it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class WindowsLocker : Singleton<WindowsLocker>
{
	private Image m_background;
	private static int lockCount = 0;

	private void Awake()
	{
		m_background = GetComponent<Image>();
		Color l_color = m_background.color;
		l_color.a = 0;
		m_background.color = l_color;
		// The overlay stays a raycast target so that, once enabled, it catches clicks.
		m_background.raycastTarget = true;
		m_background.enabled = false;
	}

	/// <summary>
	/// Блокировка экрана
	/// </summary>
	public static void Lock(float fade = 0f)
	{
		Instance.LockScreen(fade);
	}

	/// <summary>
	/// Разблокировка экрана
	/// </summary>
	public static void Unlock(bool force = false)
	{
		Instance.UnlockScreen(force);
	}

	/// <summary>
	/// Непосредственно блокировка
	/// </summary>
	protected void LockScreen(float fade = 0f)
	{
		
		if (lockCount == 0)
		{
			m_background.enabled = true;
			Color l_color = m_background.color;
			l_color.a = fade;
			m_background.color = l_color;
		}
		lockCount++;
	}

	/// <summary>
	/// Непосредствення разблокировка
	/// </summary>
	protected void UnlockScreen(bool force)
	{
		// Two Locks then one Unlock leave 1, so the overlay stays; an extra Unlock at 0 stays at
		// 0.
		lockCount = force ? 0 : Mathf.Max(lockCount - 1, 0);
		if (lockCount == 0 && m_background.enabled)
		{
			Color l_color = m_background.color;
			l_color.a = 0;
			m_background.color = l_color;
			m_background.enabled = false;
		}
	}
}

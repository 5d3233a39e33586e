/*
 * Temporarily moves a UI transform under a given parent at a world position, then puts it back.
 * The static helpers create an Attacher, which records the item's parent and local scale before
 * moving it. The timed overload uses CoroutineManager to attach after a delay and detach after a
 * duration, then runs an optional callback.
 */
using UnityEngine;
using System;

public static class AttachManager
{   
	public static Attacher Attach(Transform item, Vector3 position, RectTransform parent, bool lastSibling = true)
	{
		Attacher attacher = new Attacher();
		attacher.Attach(item, position, parent, lastSibling);
		return attacher;
	}

	public static void Attach(Transform item, Vector3 position, RectTransform parent, float delay, float duration, Action onDetach = null, bool lastSibling = true)
	{
		// With no positive delay the item is attached at once. In both branches the duration
		// counts from the attach, so delay 2 and duration 3 detaches 5 seconds after the call.
		if (delay > 0)
		{
			MonoSingleton<CoroutineManager>.Instance.SetDelay(delay, () => 
			{
				Attacher attach = Attach(item, position, parent, lastSibling);
				MonoSingleton<CoroutineManager>.Instance.SetDelay(duration, () => 
				{
					attach.Detach();
					if (onDetach != null)
					{
						onDetach();
					}
				});
			});
		}
		else
		{
			Attacher attach = Attach(item, position, parent, lastSibling);
			MonoSingleton<CoroutineManager>.Instance.SetDelay(duration, () => 
			{
				attach.Detach();
				if (onDetach != null)
				{
					onDetach();
				}
			});
		}
	}
}

public class Attacher
{
	protected Transform m_attachedObject;
	public Transform AttachedItem { get { return m_attachedObject; } }
	protected Transform m_originalParent;
	protected Vector3   m_originalScale;
	
	public void Attach(Transform item, Vector3 position, RectTransform parent, bool lastSibling)
	{
		m_attachedObject = item;
		m_originalScale  = item.localScale;
		
		m_originalParent = item.parent;
		if (parent != null)
		{
			m_attachedObject.SetParent(parent);
		}
		m_attachedObject.position = position;
		// SetParent keeps the world transform, which changes localScale under a scaled parent;
		// restoring the recorded value keeps the item's own scale.
		m_attachedObject.localScale = m_originalScale;
		m_attachedObject.gameObject.SetActive(true);
		if (lastSibling)
		{
			m_attachedObject.SetAsLastSibling();
		}
		else
		{
			m_attachedObject.SetAsFirstSibling();
		}
	}
	
	public void Detach()
	{
		if (m_attachedObject == null)
		{
			return;
		}
		
		if (m_originalParent != null)
		{
			m_attachedObject.SetParent(m_originalParent);
		}
		m_attachedObject.localScale = m_originalScale;
		m_attachedObject.gameObject.SetActive(false);
	}
}

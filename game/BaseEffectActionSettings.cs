/*
 * Serialized base settings for actions: delay, enable flag, duration, repeat mode and direction.
 * Key names the coroutine in CoroutineManager. It is generated on first read from the type name
 * and a random number, unless it is set explicitly. CopyTo copies the fields but gives the copy a
 * fresh key instead of sharing the original's.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;

public abstract class BaseEffectActionSettings
{
	/// <summary>
	/// FormerlySerializedAs keeps data that was saved under the older field names.
	/// </summary>
	[Tooltip("Задержка перед исполнением"), FormerlySerializedAs("Delay")]	public float		m_Delay;
	[Tooltip("Вкл/Выкл эффект")			  , FormerlySerializedAs("Enabled")]public bool		m_Enabled=true;
	[Tooltip("Продолжительность эффекта"), FormerlySerializedAs("Duration")]public float		m_Duration=1f;
	[Tooltip("Метод повторения")		  , FormerlySerializedAs("RunMode")]public ERunMode	m_runMode;
	[Tooltip("Метод приращения t (см. ERunDirection)"), FormerlySerializedAs("RunDirection")]public ERunDirection m_runDirection;

	private object m_Key;
	public object Key
	{
		get
		{
			if (m_Key == null)
				m_Key = GetType().Name + "_" + UnityEngine.Random.value;
			return m_Key;
		}
		set { m_Key = value; }
	}
	protected void CopyTo(BaseEffectActionSettings copy)
	{
		copy.Key = GetType().Name + "_" + UnityEngine.Random.value;
		copy.m_Enabled = m_Enabled;
		copy.m_Delay = m_Delay;
		copy.m_Duration = m_Duration;
		copy.m_runMode = m_runMode;
		copy.m_runDirection = m_runDirection;
	}

	/// <summary>
	/// Example: a delay of 0.5 and a duration of 1 give 1.5. Repeats and ping-pong passes are not
	/// counted.
	/// </summary>
	public float FullDuration => m_Delay + m_Duration;
	public virtual StringBuilder GetInfo() 
	{
		StringBuilder sb = new StringBuilder();
		// Reads the field directly, so a key that was never read or set prints empty.
		sb.AppendFormat("key: {0}\n", m_Key);
		sb.AppendFormat("enabled: {0}\n", m_Enabled);
		sb.AppendFormat("delay: {0}\n", m_Delay);
		sb.AppendFormat("duration: {0}\n", m_Duration);
		sb.AppendFormat("mode: {0}\n", m_runMode);
		sb.AppendFormat("direction: {0}\n", m_runDirection);
		return sb;
	}
}

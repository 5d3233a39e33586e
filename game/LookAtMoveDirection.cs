/*
 * Turns the object to face its travel direction. It only turns after the object has moved more
 * than m_stepSize since the last turn, so small jitter does not spin it.
 */
using UnityEngine;

public class LookAtMoveDirection : MonoBehaviour
{
	[HideInInspector]
	Vector3 m_lastPosition;

	public float m_stepSize = 0.1f;
	
	public void Awake()
	{
		m_lastPosition = transform.position;
	}

	public void Start()
	{
		m_lastPosition = transform.position;
	}
	
	void Update()
	{
		Vector3 diff = transform.position - m_lastPosition;
		if (diff.sqrMagnitude > (m_stepSize * m_stepSize))
		{
			// Keeps local z facing world forward and aligns local up with the movement.
			transform.LookAt(transform.position + Vector3.forward, diff);

			m_lastPosition = transform.position;
		}
	}
}

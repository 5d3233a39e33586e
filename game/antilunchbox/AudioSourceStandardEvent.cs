/*
 * Lists standard Unity events, such as start, visibility, 3D and 2D collisions, triggers, mouse
 * and particle hits, that can drive an audio source.
 */
using UnityEngine;
using antilunchbox;

namespace antilunchbox
{
	public enum AudioSourceStandardEvent {
		OnStart,
		OnVisible,
		OnInvisible,
		OnCollisionEnter,
		OnCollisionExit,
		OnTriggerEnter,
		OnTriggerExit,
		OnMouseEnter,
		OnMouseClick,
		OnEnable,
		OnDisable,
		OnCollisionEnter2D,
		OnCollisionExit2D,
		OnTriggerEnter2D,
		OnTriggerExit2D,
		OnParticleCollision
	};
}

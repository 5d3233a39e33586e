/*
 * Plays a one-off celebration over a map object. Start hides the road-connection and building
 * informers, waits `delay` seconds, moves to the HUD anchor, plays every particle system with a
 * sound, and calls Stop five seconds later. Stop waits 1.5 s more, shows the informer again and
 * destroys the effect. OnDestroy stops tweens targeted at this component so none fire on a
 * destroyed object.
 */
using UnityEngine;

namespace Map
{
	public class BuildDoneEffect : MonoBehaviour
	{
		public enum EffectType
		{
			Build,
			Upgrade,
			RoadConnnect
		}

		public float delay = 0.0f;
		public ParticleSystem[] particlesystems;
		public MapObject mapObject;

		public void Start ()
		{
			if (mapObject.isNeedRoadConnect)
			{
				mapObject.RemoveHUD("InformerConnection");
			}

			if (mapObject.building != null)
			{
				mapObject.building.HideInformer();
			}

			Tween.Delay (delay, () => {
				SoundManager.PlaySFX("salute_new");
				transform.localPosition = mapObject.hudsTransform.localPosition;
				foreach (ParticleSystem p in particlesystems) {
					p.gameObject.SetActive(true);
					p.Play();
				}

				Tween.Delay(5f, Stop).Target(this).Start();
			}).Target(this).Start();
		}

		public void Stop ()
		{
			Tween.Delay (1.5f, () => {
				if (mapObject.building != null)
				{
					mapObject.building.ShowInformer();
				}
				Destroy(gameObject);
			}).Target(this).Start();
		}

		void OnDestroy()
		{
			Tween.Stop(this);
		}
	}
}

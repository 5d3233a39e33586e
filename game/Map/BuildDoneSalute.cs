/*
 * Fires its particle system again and again at random spots. Whenever nothing is playing and no
 * delay is pending, Update moves the system to a random point within ±deltaX and ±deltaY and plays
 * it after a random 0.1 to 1 s delay. The wait flag keeps at most one delay pending, and OnDisable
 * stops both the particles and that tween.
 */
using UnityEngine;

namespace Map
{
	public class BuildDoneSalute : MonoBehaviour
	{
		private bool wait = false;
		private Tween.Base tween = null;
		private new ParticleSystem particlesystem = null;

		public float deltaX = 500f;
		public float deltaY = 1000f;
		public bool work = true;

		void OnEnable()
		{
			particlesystem = GetComponent<ParticleSystem>();
			GetComponent<Renderer>().sortingOrder = 22;
			wait = false;
		}

		void OnDisable()
		{
			particlesystem.Stop();
			if (tween != null)
			{
				tween.Stop();
				tween = null;
			}
		}

		void Update()
		{
			if (!work) return;
			if (!particlesystem.isPlaying && !wait)
			{
				float x = Random.Range(-1f * deltaX, deltaX);
				float y = Random.Range(-1f * deltaY, deltaY);
				// Range(0, 100) yields 0 to 99, so 49 of those values flip y.
				if (Random.Range(0, 100) > 50)
				{
					y = -y;
				}
				transform.localPosition = new Vector3(x, y);
				wait = true;

				tween = Tween.Delay(Random.Range(0.1f, 1f), () =>
				{
					GetComponent<ParticleSystem>().Play();
					wait = false;
					tween = null;
				}).Start();
			}
		}
	}
}

/*
 * Places a short-lived effect at a local position. After a delay it enables and plays every
 * attached particle system with sorting order 14, then destroys its own GameObject one second
 * later.
 */
using UnityEngine;

namespace Quests
{
    public class QuestParticle : MonoBehaviour
    {
        public ParticleSystem[] particles;

        void Start()
        {

        }

        void Update()
        {

        }

        public void Play(float delay, Vector3 pos)
        {
            transform.localPosition = pos;
            Tween tween = Tween.Delay(delay, () =>
            {
                foreach (var item in particles)
                {
                    Renderer itemRender = item.GetComponent<Renderer>();
                    itemRender.sortingOrder = 14; 
                    itemRender.enabled = true;
                    item.Play();
                }
                // The 1-second lifetime starts when playback begins, so the object exists for
                // delay plus 1 second in total.
                Tween tween2 = Tween.Delay(1f, () => { Destroy(this.gameObject); });
                tween2.Start();
            });
            tween.Start();
        }
    }
}

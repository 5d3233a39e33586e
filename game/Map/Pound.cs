/*
 * Animates a pond: the flowers sway sideways continuously, and the flies appear after a delay.
 * Every few seconds one random flower bobs, and the circle sprites spread from its top as ripples.
 * RunCircle schedules itself again inside its own delayed callback, so the ripples repeat until
 * OnDisable stops the tweens targeted at this component, the flowers and the circles.
 */
using UnityEngine;

namespace Map
{
    /// <summary>
    /// Анимация пруда: покачивание цветков, круги на воде и мухи.
    /// </summary>
    public class Pound : MonoBehaviour
    {
        /// <summary>
        /// Цветки на воде. Случайный цветок время от времени подпрыгивает.
        /// </summary>
        public tk2dSprite[] flowers;

        /// <summary>
        /// Массив кругов от цветков. При запуске цветка, круги запускаются последовательно 
        /// </summary>
        public tk2dSprite[] circles;

        ///<summary> Анимационная кривая скачка цветка. </summary>
        public AnimationCurve flowerJumpCurve;

        public ParticleSystem fliesParticles;

        private void OnEnable()
        {
            foreach (tk2dSprite d in circles)
            {
                // Circles start invisible but active, so the ripple tweens only need to change
                // alpha and scale.
                tk2dTools.SetAlpha(d, 0f);
                d.gameObject.SetActive(value: true);
            }

            foreach (tk2dSprite d in flowers)
            {
                Tween.Move(d, UnityEngine.Random.Range(10, 15), 0f).FromX(-0.1f).ToX(0.1f).RealTime.PingPong.Start();
            }
            Tween.Delay(2, () => { fliesParticles.gameObject.SetActive(true); }).Target(this).RealTime.Start();

            RunCircle();
        }

        private void OnDisable()
        {
            foreach (tk2dSprite d in circles)
            {
                Tween.Stop(d);
            }

            foreach (tk2dSprite d in flowers)
            {
                Tween.Stop(d);
            }
            Tween.Stop(this);
        }

        private void RunCircle()
        {
            // The integer Random.Range excludes its upper bound, so the delay is 3 to 6.
            Tween.Delay(3 + UnityEngine.Random.Range(0, 4), () =>
            {
                tk2dSprite flower = flowers[UnityEngine.Random.Range(0, flowers.Length)];
                Bounds bounds = flower.GetBounds();
                // The ripple centre is the horizontal centre of the flower's bounds, 0.15 below
                // its top, in the flower's parent space.
                Vector3 pos = flower.transform.localPosition + new Vector3(bounds.center.x, bounds.max.y - 0.15f);

                Tween.Move(flower, 1, 0).FromY(0).ToY(0.02f).Ease(flowerJumpCurve).RealTime.Start();

                for (int k = 0; k < circles.Length; k++)
                {
                    int i = k;
                    tk2dSprite circle = circles[i];
                    circle.transform.localPosition = new Vector3(pos.x, pos.y, -0.0001f);
                    circle.transform.localScale = new Vector3(0f, 0f, 1f);
                    tk2dTools.SetAlpha(circle, 1f);
                    // Each circle's tweens are staggered by 0.4 per index; only the first circle
                    // begins at full alpha, the others at 0.75.
                    Tween.Scale(circle, 1, i * 0.4f).From(0, 0).To(1, 1).Ease(Tween.Ease.linear).RealTime.Start();
                    Tween.Value(1, i * 0.4f).From((i == 0) ? 1f : 0.75f).To(0).OnUpdate((float f) =>
                    {
                        tk2dTools.SetAlpha(circle, f);
                    }).Target(circle).RealTime.Start();
                }

                RunCircle();
            }).Target(this).RealTime.Start();
        }
    }
}

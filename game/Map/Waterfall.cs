/*
 * Drives the waterfall effects from OnEnable. Each ripple circle loops through its own
 * grow-and-fade cycle, and the particle renderers move to the Buildings layer. One tween
 * cross-fades the two waterLines5 frames, and a looping tween flickers and slides the other
 * water-line frames. The ripple chains and both water-line tweens are targeted at this component,
 * so OnDisable's single Tween.Stop(this) ends them.
 */
using UnityEngine;

namespace Map
{
    /// <summary>
    /// Настраивает эффекты водопада и воды.
    /// </summary>
    public class Waterfall : MonoBehaviour
    {
        ///<summary> Кадры заводи, мерцающие прозрачностью</summary>
        public tk2dSprite[] waterLines1;
        /// <summary> Два кадра заводи, сдвигаемые вниз с мерцанием</summary>
        public tk2dSprite[] waterLines2;
        ///<summary> Два кадра заводи, сдвигаемые вниз с мерцанием</summary>
        public tk2dSprite[] waterLines3;
        ///<summary> Два кадра заводи, сдвигаемые по диагонали с мерцанием</summary>
        public tk2dSprite[] waterLines4;
        ///<summary> Два кадра заводи, плавно сменяющие друг друга</summary>
        public tk2dSprite[] waterLines5;
        ///<summary>Круги на воде</summary>
        public tk2dSprite[] circles;
        /// <summary>Частицы</summary>
        public ParticleSystem[] particles;

        private void OnEnable()
        {
            foreach (tk2dSprite d in circles)
            {
                RunCircle(d);
            }

            foreach(var p in particles)
            {
                var renderer = p.GetComponent<Renderer>();
                renderer.sortingLayerName = "Buildings";
                renderer.sortingOrder = 9;
            }

            // Tweening from -3 to 3 and then clamping keeps f at 0 or 1 most of the time; f only
            // crosses between them in the middle sixth of the range, which gives short cross-fades
            // between long holds.
            Tween.Value(0.1f, 0).From(-3).To(3).OnUpdate(delegate(float f)
            {
                f = Mathf.Clamp01(f);
                tk2dTools.SetAlpha(waterLines5[0], f);
                tk2dTools.SetAlpha(waterLines5[1], 1f - f);
            }).Target(this).Ease(Tween.Ease.linear).PingPong.Start();
            Tween.Value(0.5f, 0).From(0).To(1).OnUpdate(delegate(float f)
            {
                // Sprites are updated only on even rendered frames.
                if (Time.renderedFrameCount % 2 == 0)
                {
                    // Triangle wave: alpha rises from 0 to 1 and back as f goes from 0 to 1; f =
                    // 0.75 gives 2 - 1.5 = 0.5.
                    float alpha = f * 2f;
                    if (alpha > 1f)
                    {
                        alpha = 2f - alpha;
                    }

                    foreach (tk2dSprite sprite in waterLines1)
                    {
                        tk2dTools.SetAlpha(sprite, alpha);
                    }

                    Vector3 localPosition = Vector3.zero;
                    for (int j = 0; j < 2; j++)
                    {
                        alpha = f * 2f;
                        if (alpha > 1f)
                        {
                            alpha = 2f - alpha;
                        }

                        // Doubled, so the streak frames peak at 2 at mid-cycle.
                        alpha *= 2f;
                        localPosition.y = 0.1f - 0.2f * f;
                        localPosition.x = j == 0 ? 0f : 0.05f;
                        localPosition.z = -0.01f;
                        tk2dTools.SetAlpha(waterLines2[j], alpha);
                        tk2dTools.SetAlpha(waterLines3[j], alpha);
                        waterLines2[j].transform.localPosition = localPosition;
                        waterLines3[j].transform.localPosition = localPosition;
                        // waterLines4 slides diagonally: x and y both fall from 0.075 to -0.075
                        // over the cycle.
                        localPosition.x = (localPosition.y = 0.075f - 0.15f * f);
                        if (j == 1)
                        {
                            localPosition.x += 0.05f;
                        }

                        tk2dTools.SetAlpha(waterLines4[j], alpha);
                        waterLines4[j].transform.localPosition = localPosition;
                        // Shifting f by half a cycle puts the second frame half a period behind
                        // the first: f = 0.2 drives frame 0 at 0.2 and frame 1 at 0.7.
                        f = (f + 0.5f) % 1f;
                    }
                }
            }).Target(this).Loop.RealTime.Start();
        }

        private void OnDisable()
        {
            Tween.Stop(this);
        }

        /// <summary>
        /// Hides the circle and waits a random 0 to 3. It then grows the circle from 0 to 0.75
        /// scale while fading alpha from 1 to 0, and calls itself again from OnComplete.
        /// </summary>
        private void RunCircle(tk2dSprite circle)
        {
            circle.gameObject.SetActive(value: false);
            Tween.Delay(Random.Range(0f, 3f), delegate
            {
                circle.transform.localScale = new Vector3(0f, 0f, 1f);
                circle.gameObject.SetActive(value: true);
                Tween.Scale(circle, 1, 0).From(0, 0).To(0.75f, 0.75f).RealTime.Start();
                Tween.Value(1, 0).From(1).To(0).OnUpdate(delegate(float f)
                {
                    tk2dTools.SetAlpha(circle, f);
                }).OnComplete(delegate
                {
                    RunCircle(circle);
                }).Target(this).RealTime.Start();
            }).Target(this).Start();
        }
    }
}

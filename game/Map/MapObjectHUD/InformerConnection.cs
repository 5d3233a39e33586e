/*
 * Informer variant that raises the icon to y 0.18, bobs it and fades it in from alpha 0.25 to 1,
 * keeping its own tween references and stopping both when destroyed.
 */
using UnityEngine;

namespace Map.MapObjectHUD
{
    public class InformerConnection : Base
    {
        public SpriteRenderer icon;
        public bool isUpgradeInformer;

        private Tween.Base tween;
        private Tween.Base opacityTween;

        protected override void Start()
        {
            Debug.Log("WARNING! Требуется рефакторинг!");

            icon.transform.localPosition = new Vector3(0, 0.18f);

            tween = Tween.Move(icon, 0.6f).ToY(0.03f).Ease(Tween.Ease.easeInQuad).PingPong.Start();

            // Alpha starts at 0, and each fade step rebuilds the colour from the icon's current
            // RGB.
            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0);
            opacityTween = Tween.Value(0.3f, 0f).From(0.25f).To(1f).OnUpdate((alpha) =>
            {
                icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, alpha);
            }).Start();
        }

        void OnDestroy()
        {
            if (tween != null)
            {
                tween.Stop();
            }

            tween = null;

            if (opacityTween != null)
            {
                opacityTween.Stop();
            }

            opacityTween = null;
        }
    }
}

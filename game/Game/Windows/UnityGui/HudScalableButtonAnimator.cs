/*
 * Pops a button in by scaling it up from zero and fading its Image alpha in, and hides it at once
 * with no animation. Clicks stay off for the whole reveal and come back through a delayed tween.
 * Each tween targets this component, so Hide(true) can stop them before it destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
    [RequireComponent(typeof(UnityUIAnimatedButton))]
    public class HudScalableButtonAnimator : MonoBehaviour, IUnityUIButtonAnimator
    {
        private UnityUIAnimatedButton m_Button;

        /// <summary>
        /// Caches the sibling component on first use; RequireComponent ensures it exists.
        /// </summary>
        private UnityUIAnimatedButton Button
        {
            get
            {
                if (m_Button == null)
                {
                    m_Button = GetComponent<UnityUIAnimatedButton>();
                }
                return m_Button;
            }
        }

        public void Show()
        {
            var widget = Button.GetComponent<Image>();
            Button.AttachedButton.enabled = false;
            // When the button is already active, Hide resets alpha to zero and deactivates it, so
            // a repeated Show starts over from a hidden state.
            if (Button.gameObject.activeSelf)
            {
                Button.transform.localScale = Vector3.one;
                Hide();
            }
            else
            {
                var color = widget.color;
                color.a = 0;
                widget.color = color;
            }
            Button.gameObject.SetActive(true);
            Button.transform.localScale = Vector3.zero;

            Tween.Scale(Button, 0.1f).To(Vector3.one).Target(this).Start();
            Tween.Value(0.1f, 0.05f).From(0f).To(1f).OnUpdate((float val) =>
            {
                var color = widget.color;
                color.a = val;
                widget.color = color;

            }).Target(this).Start();

            // Clicks come back 0.45 seconds after Show, once the scale and fade tweens have had
            // time to finish.
            Tween.Delay(0.45f, () =>
            {
                Button.AttachedButton.enabled = true;
            }).Target(this).Start();
        }

        public void Hide(bool destroy = false)
        {
            Button.AttachedButton.enabled = false;
            var widget = Button.GetComponent<Image>();
            var color = widget.color;
            color.a = 0;
            widget.color = color;
            Button.gameObject.SetActive(false);
            if (destroy)
            {
                // Stopping this component's tweens before Destroy keeps them from touching the
                // destroyed object.
                Tween.Stop(this);
                Destroy(Button.gameObject);
            }
        }
    }
}

/*
 * Runs a weight element that spins a rotation effect on its background while alive and can be
 * killed in two ways. Start starts the "RotateEffect-Star" effect and OnDestroy stops it. Kill
 * works like the stone view's: if the weight's type names a target that is not yet completed, the
 * base kill task is replaced by one that flies to that target, and the spin stops.
 * KillByTaskManager instead fades, sinks and shrinks the background over one second, then destroys
 * the object and reports to the kill task; ForceCancelKillByTaskManager ends that tween by its
 * key.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class GameElementWeightView : GameElementBaseView
    {
        /// <summary>
        /// Holds the key of the running kill tween; null or empty means no kill tween was started
        /// or it was already cancelled.
        /// </summary>
        private string m_animKeyNew;

        /// <summary>
        /// Set once by PlayRotationEffect and kept after stopping, so a later PlayRotationEffect
        /// call starts no new effect.
        /// </summary>
        private BaseEffect _keyEffect;

        private void Start()
        {
            PlayRotationEffect();
        }

        private void OnDestroy()
        {
            StopRotationEffect();
        }

        public override void Kill(CellView.KillEnemyParams killParams)
        {
            base.Kill(killParams);

            TargetController.TargetType wType;

            if (IsWeightElementInTargets(out wType) && wType != TargetController.TargetType.TargetNone)
            {
                if (GameControllerBase.TargetController.IsLogicStateTargetCompleted(wType))
                {
                    return;
                }

                Transform targetTransform = GameControllerBase.TargetController.GetTargetTransform(wType);
                // Removing the base task first keeps a single kill task queued for this weight.
                GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);

                m_killGameElementTask = new KillGameElementTask((RectTransform)targetTransform, this, killParams, GetGameElementStatisticKey());
                GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);

                // The spin is stopped here because the weight leaves the field by flying to the
                // target.
                StopRotationEffect();
            }
        }

        public bool IsWeightElementInTargets(out TargetController.TargetType targetType)
        {
            System.Array levels = System.Enum.GetValues(typeof(TargetController.TargetType));

            foreach (TargetController.TargetType type in levels)
            {
                TargetBase target = GameControllerBase.TargetController.GetTarget(type);
                GameElementWeight stone = m_ElementModel as GameElementWeight;

                if (stone != null && target != null)
                {
                    // Matching uses the same name comparison as the stone view: the weight's
                    // element type name must equal the target type's name.
                    if (stone.GetElementType().ToString() == target.TargetType.ToString())
                    {
                        targetType = type;
                        return true;
                    }
                }
            }

            targetType = TargetController.TargetType.TargetNone;
            return false;
        }

        public override void KillByTaskManager(KillObjectTask task)
        {
            m_killObjectTask = task;
            // The model is dropped as soon as the kill animation starts.
            m_ElementModel = null;
            Image imgComponent = m_Background.gameObject.GetComponent<Image>();

            // The tween, the destroy and the completion report all run only when the background
            // carries an Image component.
            if (imgComponent != null)
            {
                Color imgDefaultColor = imgComponent.color;
                Color imgFinalColor = new Color(imgDefaultColor.r, imgDefaultColor.g, imgDefaultColor.b, 0.0f);

                // The instance ID makes the key unique per weight, so tweens of several weights
                // dying together do not replace each other.
                m_animKeyNew = string.Format("killweightobject_{0}", gameObject.GetInstanceID());

                Vector3 startPosition = gameObject.transform.localPosition;
                Vector3 finishPosition = gameObject.transform.localPosition;
                // The weight sinks 76 local units during the fade. For example, a start y of 100
                // ends at y 24 while the scale falls from 1 to 0.
                finishPosition.y -= 76.0f;

                // One tween drives three things: the colour goes to alpha 0, and CurrentProgress
                // from 0 to 1 also moves the position and shrinks the scale.
                gameObject.Tween(m_animKeyNew, imgDefaultColor, imgFinalColor, 1.0f, TweenScaleFunctions.Linear,
                    (t) =>
                    {
                        imgComponent.color = t.CurrentValue;

                        gameObject.transform.localPosition = Vector3.Lerp(startPosition, finishPosition, t.CurrentProgress);
                        gameObject.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t.CurrentProgress);
                    },
                    (t) =>
                    {
                        Destroy(gameObject);

                        // m_killObjectTask is set at the top of this method, and completion is
                        // reported only after the object is destroyed.
                        if (m_killObjectTask != null)
                        {
                            m_killObjectTask.OnKillCompleted();
                        }
                    });
            }
        }

        public override void ForceCancelKillByTaskManager()
        {
            if (!string.IsNullOrEmpty(m_animKeyNew))
            {
                TweenFactory.RemoveTweenKey(m_animKeyNew, TweenStopBehavior.Complete);
                // Clearing the key makes a second cancel a no-op.
                m_animKeyNew = null;
            }
        }

        private void PlayRotationEffect()
        {
            if (_keyEffect == null)
            {
                // The effect spins only the background's RectTransform; the null check keeps one
                // effect per view.
                _keyEffect = GameControllerBase.EffectManager.
                    GetEffect<RotateEffect>("RotateEffect-Star").
                    Configuration(new RectTransform[] { m_Background.rectTransform });

                _keyEffect.Play(null, null);
            }
        }

        private void StopRotationEffect()
        {
            if (_keyEffect != null)
            {
                _keyEffect.Stop(EStopMode.Immediate, null);
            }
        }
    }
}

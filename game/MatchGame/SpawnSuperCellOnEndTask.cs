/*
 * Spawns a super element from a set of game elements with a CreateSuperChip effect, after an
 * optional delay. Caller-supplied callbacks run when the effect starts and when it completes, and
 * completion is reported when the effect ends.
 */
using DigitalRuby.Tween;
using System;
using UnityEngine;

namespace MatchGame
{
    public class SpawnSuperCellOnEndTask : TaskBase
    {
        private CreateSuperChip _createSuperChipEffect;
        private RectTransform[] m_gameElements;
        private RectTransform m_superElement;
        private float m_delay;
        private Action m_onStart, m_onComplite;
        private string m_tweenName;

        public SpawnSuperCellOnEndTask(RectTransform[] gameElements, RectTransform superElement, float delay, Action onStart, Action onComplite)
        {
            m_gameElements = gameElements;
            m_superElement = superElement;
            m_delay = delay;
            m_onStart = onStart;
            m_onComplite = onComplite;
            m_tweenName = $"PlaceStarBonusOnField_{ID}";
        }

        public override void Run()
        {
            // A near-zero delay plays at once. Otherwise a named tween with equal start and end
            // values serves only as a timer.
            if (Mathf.Approximately(m_delay, 0))
                Play();
            else
                m_superElement.gameObject.Tween(m_tweenName, Vector3.zero, Vector3.zero, m_delay, TweenScaleFunctions.CubicEaseInOut, (t) => { }, (t) =>
                {
                    Play();
                });

            // The sound plays as soon as Run starts, even while the delay is pending.
            Adapters.SoundsAdapter.PlaySound("VictoryCreateSuperCell");
        }

        private void Play()
        {
            if (m_onStart != null)
                m_onStart();

            // Zero scale collapses the super element before the effect plays.
            m_superElement.transform.localScale = Vector3.zero * 0.01f;
            _createSuperChipEffect = GameControllerBase.EffectManager.GetEffect<CreateSuperChip>();
            _createSuperChipEffect
                .Configurations(m_superElement.transform.position, (RectTransform)m_superElement.transform, m_gameElements)
                .Play(null, () => 
                {
                    // The task manager is notified before the caller's completion callback runs.
                    GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                    if (m_onComplite != null)
                        m_onComplite();
                });
        }

        public override void ForceStop()
        {
            if (!string.IsNullOrEmpty(m_tweenName))
                TweenFactory.RemoveTweenKey(m_tweenName, TweenStopBehavior.Complete);

            // Requires Play to have created the effect. A ForceStop during the delay throws, after
            // the timer tween has already been removed.
            if (_createSuperChipEffect == null) throw new NullReferenceException("Эффект отсутствует.");
            _createSuperChipEffect.Stop(EStopMode.Immediate);
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }
    }
}

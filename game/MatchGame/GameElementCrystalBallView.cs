/*
 * Displays a crystal ball that starts transparent, can be filled with a color by a color touch,
 * and may fly to a crystal ball target when killed. Touch switches the model to the colored type
 * and plays a filling effect, keeping the background hidden until the effect finishes and then
 * showing the sprite for that color. TryKill lets only filled balls be killed. Kill stops any
 * filling still in progress and runs the base kill; when an uncompleted crystal ball target
 * exists, it replaces the base kill task with one that moves the ball to that target.
 */
using System;
using MatchGame.Source;
using UnityEngine;

namespace MatchGame
{
    public class GameElementCrystalBallView : GameElementBaseView
    {
        [Tooltip("Empty crystal ball")]
        [SerializeField] private Sprite   _alfaBall;
        
        [Tooltip("Red crystal ball")]
        [SerializeField] private Sprite   _redBall;
        
        [Tooltip("Blue crystal ball")]
        [SerializeField] private Sprite   _blueBall;
        
        [Tooltip("Green crystal ball")]
        [SerializeField] private Sprite   _greenBall;
        
        [Tooltip("Yellow crystal ball")]
        [SerializeField] private Sprite   _yellowBall;
        
        [Tooltip("Black crystal ball")]
        [SerializeField] private Sprite _blackBall;
        
        [Tooltip("White crystal ball")]
        [SerializeField] private Sprite _whiteBall;

        private EffectView _effectFilling;

        /// <summary>
        /// True from the start of a filling effect until its completion callback runs; Kill reads
        /// it to stop an unfinished effect.
        /// </summary>
        private bool _isFilling;

        public GameElementCrystalBall CrystalBallModel => ElementModel as GameElementCrystalBall;

        public override void Touch(TouchController.TouchParams touchParams)
        {
            // Only a transparent ball can be filled; a ball that already has a color ignores
            // further touches.
            if(CrystalBallModel.Type != GameElementCrystalBall.CrystalBallType.Transparent) {
                return;
            }

            // Only a TouchByColor6 touch that carries a real color fills the ball; any other touch
            // type, or the None color, is ignored.
            if(touchParams.Type != TouchController.TouchType.TouchByColor6 || touchParams.Color == GameElementColor.Color.None) {
                return;
            }

            CrystalBallModel.SetColoredType(touchParams.Color);
            _isFilling = true;

            _effectFilling = GameControllerBase.EffectController.CreateEffect(this, touchParams.Color);
            AddControlledMoveObject(_effectFilling.gameObject);
		
            Adapters.SoundsAdapter.PlaySound("jar");

            // The background stays hidden while the effect plays and reappears in the completion
            // callback with the sprite for the touch color, so the ball is never shown with the
            // old sprite under the effect.
            m_Background.gameObject.SetActive(false);
            _effectFilling.OnEffectComplete = () =>
            {
                m_Background.gameObject.SetActive(true);
                _isFilling = false;
                RemoveControlledMoveObject(_effectFilling.gameObject);
                m_Background.sprite = GetSpriteByColor(touchParams.Color);
            };
        }

        /// <summary>
        /// Maps a fill color to its sprite; None and any value without a case here throw instead of
        /// returning a sprite.
        /// </summary>
        private Sprite GetSpriteByColor(GameElementColor.Color color)
        {
            switch(color)
            {
                case GameElementColor.Color.None:
                    throw new ArgumentOutOfRangeException(nameof(color), color, null);
                case GameElementColor.Color.Blue:
                    return _blueBall;
                case GameElementColor.Color.Green:
                    return _greenBall;
                case GameElementColor.Color.Red:
                    return _redBall;
                case GameElementColor.Color.Yellow:
                    return _yellowBall;
                case GameElementColor.Color.Black:
                    return _blackBall;
                case GameElementColor.Color.White:
                    return _whiteBall;
                default:
                    throw new ArgumentOutOfRangeException(nameof(color), color, null);
            }
        }

        public override void Kill(CellView.KillEnemyParams killParams)
        {
            // A ball killed while still filling stops its filling effect first.
            if(_isFilling) {
                _effectFilling.ForceStop();
            }

            base.Kill(killParams);

            TargetController.TargetType targetNumber;
            if(!IsCrystalBallInTarget(out targetNumber) || GameControllerBase.TargetController.IsLogicStateTargetCompleted(targetNumber)) {
                return;
            }

            // The task left by base.Kill is removed so that only the KillGameElementTask toward
            // the target runs for this ball.
            if(m_killGameElementTask != null) {
                GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);
            }

            Transform targetTransform = GameControllerBase.TargetController.GetTargetTransform(targetNumber);
            m_killGameElementTask = new KillGameElementTask((RectTransform)targetTransform, this, killParams, GetGameElementStatisticKey());
            GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);
        }

        /// <summary>
        /// Scans every TargetType value and returns the first whose target is a CrystalBallTarget;
        /// when none matches it reports TargetNone and false.
        /// </summary>
        private static bool IsCrystalBallInTarget(out TargetController.TargetType targetNumber)
        {
            Array targetValues = Enum.GetValues(typeof(TargetController.TargetType));

            foreach(TargetController.TargetType value in targetValues)
            {
                TargetBase target = GameControllerBase.TargetController.GetTarget(value);
                CrystalBallTarget crystalBallTarget = target as CrystalBallTarget;

                if(crystalBallTarget != null)
                {
                    targetNumber = value;
                    return true;
                }
            }

            targetNumber = TargetController.TargetType.TargetNone;
            return false;
        }

        public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            // A ball is killable only once it has a color; a transparent ball returns false and
            // stays on the field.
            return CrystalBallModel.Type != GameElementCrystalBall.CrystalBallType.Transparent;
        }
    }
}

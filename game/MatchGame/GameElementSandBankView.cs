/*
 * Shows a sand bank and runs its destruction. The first TryKill updates the statistics, tells
 * SandController that a bank is gone, refreshes the penalty state of Sand targets and queues a
 * KillSandBankTask. When that task completes, the outcome depends on whether a second hit arrived
 * in the meantime. With no second hit, a simple sand element is created in the cell. With a second
 * hit, the sand is counted as destroyed too, targets update, an effect and sound play, and the
 * cell is emptied.
 */
using System;
using UnityEngine;

namespace MatchGame
{
    public class GameElementSandBankView : GameElementBaseView
    {
        [Tooltip("Animator sandbank have kill sandbank animation")]
        [SerializeField]
        private Animator _sandBankAnimator;

        /// <summary>
        /// Set on the first hit and never cleared. Later hits only set _isKillSand.
        /// </summary>
        private bool _isKill;
        private bool _isKillSand;

        public GameElementSandBank SandBankModel { get; private set; }

        /// <summary>
        /// Stays null if the attached model is not a GameElementSandBank.
        /// </summary>
        private void Start()
        {
            SandBankModel = ElementModel as GameElementSandBank;
        }

        public override bool TryKill(CellView.KillEnemyParams killParams)
        {
            if (_isKill)
            {
                // A hit that arrives while the bank is already dying only marks the sand under it
                // for removal as well.
                _isKillSand = true;

                return false;
            }

            _isKill = true;

            var elementKey = GetGameElementStatisticKey();

            GameController.GameFieldController.Stats.DeleteFromStatistic(elementKey);
            GameController.GameFieldController.Stats.AddDestroyStat(elementKey);
            // Runs at once, before the animation, so counters change even while the bank is still
            // visible.
            GameController.SandController.RemoveSandBank();

            m_killGameElementTask = new KillSandBankTask(_sandBankAnimator, this);
            GameController.TaskManager.AddTask(m_killGameElementTask);

            foreach (var target in GameController.TargetController.Targets)
            {
                if (target.TargetType == TargetBase.Type.Sand)
                {
                    target.UpdatePenaltyTargetState();
                }
            }

            // The flag is read only when the task finishes. A second hit at any time before that
            // changes the result.
            m_killGameElementTask.OnTaskCompleted += () =>
            {
                var cellView = GameController.GameFieldController.GetCellView(killParams.Row, killParams.Column);

                if (_isKillSand)
                {
                    GameController.GameFieldController.Stats.AddDestroyStat("Sand");

                    GameController.TargetController.UpdateLogicStateTargets("Sand");
                    GameController.TargetController.UpdateViewStateTargets("Sand");

                    GameController.EffectController.CreateEffect(this);

                    Adapters.SoundsAdapter.PlaySound("sand down");

                    cellView.ElementView = null;
                }
                else
                {
                    // The new sand reuses the bank's local position so it appears in the same
                    // place.
                    var localPos = gameObject.transform.localPosition;

                    var description = new GameObjectsFactory.ElementDescription
                    {
                        m_type = GameElementBase.ElementType.Sand,
                        m_sandType = GameElementSand.SandType.Simple,
                        m_pos = localPos,
                        m_Row = killParams.Row,
                        m_Column = killParams.Column
                    };

                    cellView.ElementView = GameController.GameObjectsFactory.CreateGameElement(description);
                }
            };

            // VisualState is optional. When it is present, the kill task is also added to its task
            // list.
            if (killParams.VisualState != null)
            {
                killParams.VisualState.Tasks.Add(m_killGameElementTask);
            }

            // Returns false in both branches. The removal happens through the task rather than
            // through the return value.
            return false;
        }

        public override void Touch(TouchController.TouchParams touchParams)
        {
            TryKill(new CellView.KillEnemyParams
            {
                Row = touchParams.Row,
                Column = touchParams.Column
            });
        }

        public Action OnKillAnimationComplete { get; set; }

        /// <summary>
        /// Does nothing when no handler is assigned.
        /// </summary>
        public void KillAnimationComplete()
        {
            if (OnKillAnimationComplete != null)
            {
                OnKillAnimationComplete();
            }
        }
    }
}

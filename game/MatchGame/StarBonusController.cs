/*
 * Turns destroyed super elements into star-bonus energy, spends full units of that energy to drop
 * star bonus elements onto board cells, and runs the effect of an activated bonus star. Energy is
 * tracked twice: logic energy changes at once in CalculateReward and PlaceStars, while view energy
 * catches up when the small-star flight finishes and drives the slider. PlaceStars waits until
 * both values agree and the slider is idle, then creates one placement task per full unit. These
 * tasks pass through a queue, so only the head runs and the next resumes when the slider refills.
 * Init must run first because it creates that queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class StarBonusController : MonoBehaviour
    {
        [SerializeField, Tooltip("Star bonus slider fill controller")]
        private StarBonusSliderController _bonusSlider;

        [SerializeField, Tooltip("Star bonus root")]
        private Transform _starBonusRoot;

        private Queue<TaskBase> _placeStarsQueue;

        /// <summary>
        /// Number of super elements counted by AddReward since the last CalculateReward; it selects
        /// the coefficient.
        /// </summary>
        private int _superCellCount;

        /// <summary>
        /// Sum of GetStarBonusPoints from those elements, before the coefficient is applied.
        /// </summary>
        private int _superCellReward;

        /// <summary>
        /// Energy committed by the rules; one star costs BonusStarEnergy.
        /// </summary>
        private float _logicEnergyValue;

        /// <summary>
        /// Energy already shown on the slider. It lags behind logic energy while flight tasks are
        /// pending.
        /// </summary>
        private float _viewEnergyValue;

        public bool IsEnabled { get; protected set; }

        public float BonusStarEnergy { get; set; }


        /// <summary>
        /// Only descriptions of type Star are used. If several exist, the last one decides
        /// IsEnabled and root visibility; if none exist, IsEnabled keeps its value.
        /// </summary>
        public virtual void Init(GameObjectsFactory.TutorialGlobalSettingsDescription.TutorialBonusActivityDescription[] desc)
        {
            _placeStarsQueue = new Queue<TaskBase>();
            foreach (GameObjectsFactory.TutorialGlobalSettingsDescription.TutorialBonusActivityDescription description in desc)
            {
                if (description.m_BonusType != BonusActivityModel.BonusType.Star)
                {
                    continue;
                }
                _starBonusRoot.gameObject.SetActive(description.m_IsActive);
                IsEnabled = description.m_IsActive;
            }
        }


        public bool IsPlaceStarNearTarget { get; set; }

        /// <summary>
        /// True once the stored energy covers at least one star.
        /// </summary>
        public bool IsLogicStateFull
        {
            get { return _logicEnergyValue >= BonusStarEnergy; }
        }

        public void OffStarBonus()
        {
            IsEnabled = false;
        }

        public void AddReward(SuperElementBaseView superElementView)
        {
            // Points are skipped only when the bonus is disabled and the game is finishing. A
            // disabled bonus during play still accumulates points, but CalculateReward then
            // returns early without resetting the counters.
            if (!IsEnabled && GameControllerBase.Instance.State == GameController.GameState.FinishGame)
            {
                return;
            }
            _superCellReward += superElementView.GetStarBonusPoints();
            _superCellCount++;
        }

        public void CalculateReward(CellView superElementCell, VisualState currentVisualState = null)
        {
            if (!IsEnabled)
            {
                return;
            }
            if (_superCellCount == 0)
            {
                return;
            }
            if (_superCellReward == 0)
            {
                return;
            }

            // Example: three super elements giving 4, 4 and 2 points make _superCellReward 10 and
            // the count 3, so logic energy grows by 10 times GameConfig.m_superCellCoeffX3.
            int addValue = _superCellReward*GetSuperCellCoefficientReward(_superCellCount);
            _logicEnergyValue += addValue;
            _superCellCount = 0;
            _superCellReward = 0;

            FlySmallStarToBonusStar taskstarFly = new FlySmallStarToBonusStar(_starBonusRoot.gameObject,
                superElementCell.transform as RectTransform);
            // The slider moves only when the small star arrives. For example, view energy 30 with
            // BonusStarEnergy 100 shows 0.3.
            taskstarFly.OnTaskCompleted += () =>
                {
                    //Add bonus to view
                    _viewEnergyValue += addValue ;
                    _bonusSlider.SliderValue = _viewEnergyValue/BonusStarEnergy;
                };
            // With a visual state, the flight joins that state's task list in a suspended state.
            // Without one, it starts at once.
            if (currentVisualState!= null)
            {
                currentVisualState.Tasks.Add(taskstarFly);
                taskstarFly.Suspend();
            }
            else
            {
                taskstarFly.Run();
            }
        }

        private GameElementBaseView CreateStarBonus(int row, int column)
        {
            GameObjectsFactory.ElementDescription description = new GameObjectsFactory.ElementDescription
            {
                m_type = GameElementBase.ElementType.StarBonus,
                m_Row = row,
                m_Column = column
            };
            description.m_pos = GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(description.m_Row, description.m_Column);
            GameElementBaseView starBonusView = GameControllerBase.GameObjectsFactory.CreateGameElement(description);
            starBonusView.transform.position = _starBonusRoot.position;
            return starBonusView;
        }

        /// <summary>
        /// Does nothing, and does not call onComplete, when less than one star's worth of energy is
        /// stored.
        /// </summary>
        public void PlaceStars(List<CellView> candidates, Action onComplete)
        {
            if (_logicEnergyValue < BonusStarEnergy)
            {
                return;
            }

            // While the slider animates, or a flight has not yet added its energy to the view, the
            // call is retried every 0.1 s through WaitFilling until both sides match.
            if (_bonusSlider.IsFilling)
            {
                StartCoroutine(WaitFilling(()=>
                {
                    PlaceStars(candidates, onComplete);
                }));
                return;
            }
            if (!Mathf.Approximately(_logicEnergyValue, _viewEnergyValue))
            {
                StartCoroutine(WaitFilling(() =>
                {
                    PlaceStars(candidates, onComplete);
                }));
                return;
            }
            candidates = Common.ShuffleList(candidates);


            // Example: logic energy 250 with BonusStarEnergy 100 places two stars on the first two
            // shuffled cells and leaves 50. With fewer candidates than full units, the remaining
            // energy stays stored.
            foreach (CellView victim in candidates)
            {
                GameElementBaseView starBonus = CreateStarBonus(victim.CellModel.m_row, victim.CellModel.m_column);
                PlaceStarBonusTask task = CreatePlaceStarBonusTask(victim, starBonus);

                // Only the first task in the queue runs. Later ones start suspended and are
                // resumed one at a time from the slider's OnFullFillAction.
                if (_placeStarsQueue.Count >= 1)
                {
                    task.Suspend();
                }
                _placeStarsQueue.Enqueue(task);

                GameControllerBase.TaskManager.AddTask(task, false);

                _logicEnergyValue -= BonusStarEnergy;

                if (_logicEnergyValue < BonusStarEnergy)
                {
                    break;
                }
            }
            // Starts processing the added tasks and hands onComplete to the task manager.
            GameControllerBase.TaskManager.ProcessTask(onComplete);
        }

        private IEnumerator WaitFilling(Action onComplete)
        {
            yield return new WaitForSeconds(0.1f);
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private PlaceStarBonusTask CreatePlaceStarBonusTask(CellView victim, GameElementBaseView star)
        {
            // Elastic motion is stopped here and restarted on the star in the first callback,
            // after the suspended tasks resume.
            star.StopElasticMove(true);
            GameElementBaseView We = victim.ElementView;
            victim.EmptyCell(false);

            // Kill and flight tasks of the replaced element, and the carpet's kill task, are
            // paused while the star lands and resumed in the first callback. The carpet is checked
            // only when the cell had an element.
            List<TaskBase> suspendTasks = new List<TaskBase>(3);

            if (We != null)
            {
                if (We.KillTask != null)
                {
                    We.KillTask.Suspend();
                    suspendTasks.Add(We.KillTask);
                }

                GameElementColorView colorView = We as GameElementColorView;
                if (colorView != null)
                {
                    if (colorView.LigthStartView != null && colorView.LigthStartView.FlyLightStarTask != null)
                    {
                        colorView.LigthStartView.FlyLightStarTask.Suspend();
                        suspendTasks.Add(colorView.LigthStartView.FlyLightStarTask);
                    }
                }
                if (victim.CarpetView != null && victim.CarpetView.KillTask != null)
                {
                    victim.CarpetView.KillTask.Suspend();
                    suspendTasks.Add(victim.CarpetView.KillTask);
                }
            }

            // The star takes the cell at once, but it starts at zero scale and is only shown full
            // size in the second callback.
            victim.ElementView = star;

            star.transform.localScale = Vector3.zero;
            PlaceStarBonusTask placeStarTask = new PlaceStarBonusTask(star.transform as RectTransform, victim, () =>
            {
                foreach (TaskBase suspendTask in suspendTasks)
                {
                    if (suspendTask != null)
                    {
                        suspendTask.Resume();
                    }
                }
                victim.ElementView.StartElasticMove();
            }, ()=>
            {
                // Second callback: the star is shown full size, the head task leaves the queue and
                // the slider is emptied.
                star.transform.localScale = Vector3.one;
                _bonusSlider.PlayExplotionSlider();
                _placeStarsQueue.Dequeue();
                _bonusSlider.SliderValue = 0f;

                // After the last queued star, the slider shows the leftover energy (for example,
                // 50 of 100 shows as 0.5). View energy is then synced to logic energy so
                // PlaceStars can run again. Otherwise the slider refills to 1 and, once full,
                // resumes the next queued task.
                if (_placeStarsQueue.Count == 0)
                {
                    _bonusSlider.SliderValue = _logicEnergyValue / BonusStarEnergy;
                    _viewEnergyValue = _logicEnergyValue;
                }
                else
                {
                    _bonusSlider.SliderValue = 1;
                    _bonusSlider.OnFullFillAction = () =>
                    {
                        _bonusSlider.SliderValue = 0;
                        if (_placeStarsQueue.Count == 0)
                        {
                            return;
                        }
                        TaskBase peekTask = _placeStarsQueue.Peek();
                        if (peekTask != null)
                        {
                            peekTask.Resume();
                        }
                    };
                }
            });
            return placeStarTask;
        }

        /// <summary>
        /// Places one star on the given cell without spending energy or suspending the task. The
        /// task is only queued and added here, not processed.
        /// </summary>
        public void PlaceOnField(CellView victim)
        {
            if (victim == null)
            {
                return;
            }

            GameElementBaseView starBonus = CreateStarBonus(victim.CellModel.m_row, victim.CellModel.m_column);
            PlaceStarBonusTask task = CreatePlaceStarBonusTask(victim, starBonus);

            //Enqueue
            _placeStarsQueue.Enqueue(task);
            GameControllerBase.TaskManager.AddTask(task, false);
        }


        #region static function

        /// <summary>
        /// Unlocks the star and stops its rotation effect immediately, then targets every cell
        /// whose element's match colour equals color. With no such cell, onComplite runs straight
        /// away.
        /// </summary>
        public static void ActivateBonusStar(CellView starCellView, GameElementColor.Color color, Action onStartFly, Action onComplite)
        {
            GameElementBonusStar starGameElement = (GameElementBonusStar)starCellView.ElementView.ElementModel;
            starGameElement.Unlock();
            
            RotateEffect effect = ((BonusStarElementView) starCellView.ElementView).m_InfiniteRorateEffect;
            if (effect != null)
            {
                ((BonusStarElementView)starCellView.ElementView).m_InfiniteRorateEffect.Stop(EStopMode.Immediate, null);
            }

            List<CellView> targer = StarBonusFindCandidateController.FindRemoveElement(color);
            if (targer.Count == 0)
            {
                if (onComplite != null)
                {
                    onComplite();
                }
                return;
            }
            CreateSmallStars(starCellView, targer, onStartFly, onComplite);
        }

        private static void CreateSmallStars(CellView basic, List<CellView> targets, Action onStartFly, Action onComplete)
        {
            int countCells = targets.Count;

            // A copy of the star's background, placed at the star's position, serves as the flying
            // object, because the cell is emptied next.
            Image newBackground = GameObject.Instantiate(basic.ElementView.m_Background, basic.ElementView.transform.parent);
            newBackground.transform.localPosition = basic.ElementView.transform.localPosition;
            
            basic.EmptyCell(false);

            GameControllerBase.TouchController.CreateWaitTouchesAroundCells(basic, TouchController.TouchType.TouchBySuperStar, null);

            GameControllerBase.TaskManager.AddTask(new MoveSmallStarTask( newBackground.gameObject,  basic.CellModel.m_column,
                basic.CellModel.m_row, targets,  (CellView cellView) =>
                {
                    if (!GameControllerBase.BlockerController.IsCellUnderBlocker(cellView))
                    {
                        GameControllerBase.TouchController.CreateWaitTouchesAroundCells(cellView, TouchController.TouchType.TouchBySmallStar, targets);
                    }
                    if (cellView.ElementView != null)
                    {
                        GameControllerBase.BlockerController.ChangeBlockersLevels(cellView, false);
                    }

                    //Calculate rewards
                    --countCells;
                    // countCells counts down once per reached target. For example, with three
                    // targets only the third callback starts the waiting touches and processes
                    // tasks with onComplete.
                    if (countCells != 0)
                    {
                        return;
                    }
                    GameControllerBase.TouchController.StartWaitTouches();

                    GameControllerBase.TaskManager.ProcessTask(onComplete);

                }), false);
            //Before MoveSmallStar
            if(onStartFly!=null)
                onStartFly();

            // onStartFly has already run by this point: after the move task was added but before
            // processing starts it.
            GameControllerBase.TaskManager.ProcessTask(null);

        }


        /// <summary>
        /// Counts of 1, 2 and 3 use their own coefficients, 4 or more share m_superCellCoeffX4, and
        /// zero or negative counts give 1. CalculateReward calls this only with a positive count.
        /// </summary>
        private static int GetSuperCellCoefficientReward(int superCellsCount)
        {
            if (superCellsCount == 1)
            {
                return GameConfig.m_superCellCoeffX1;
            }
            if (superCellsCount == 2)
            {
                return GameConfig.m_superCellCoeffX2;
            }
            if (superCellsCount == 3)
            {
                return GameConfig.m_superCellCoeffX3;
            }

            if (superCellsCount >= 4)
            {
                return GameConfig.m_superCellCoeffX4;
            }

            return 1;
        }

        #endregion

        /// <summary>
        /// Resets energy, counters, queue and slider, leaving IsEnabled and BonusStarEnergy as they
        /// are.
        /// </summary>
        public void Clear()
        {
            _logicEnergyValue = 0f;
            _placeStarsQueue.Clear();
            _superCellCount = 0;
            _superCellReward = 0;
            _viewEnergyValue = 0f;
            _bonusSlider.SliderValue = 0f;
        }
    }
}

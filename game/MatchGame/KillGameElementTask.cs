/*
 * Removes a game element from the field and serves as the base type of the specialised kill tasks,
 * which use its protected empty constructor. A task type set at construction picks one of five
 * behaviours in Run: a plain destroy effect, a wave destroy effect, a flight to a target, a flight
 * to the turn counter, or a bear flight to a target. The destroy paths complete from the effect's
 * progress callback and delete the element after the effect ends. The flight paths update target
 * logic, notify the task manager and raise OnTaskCompleted at once, leaving the flight and final
 * destruction to effect callbacks. The running effect is kept so ForceStop can stop it.
 */
using System;
using Adapters;
using UnityEngine;

namespace MatchGame
{
    public class KillGameElementTask : TaskBase
    {
        /// <summary>
        /// Holds the element view used by the destroy paths and the GameElement property; the
        /// flight constructors leave it null and set m_element instead.
        /// </summary>
        private GameElementBaseView m_elementRectTransform;
        private GameElementBaseView m_element;
        private readonly RectTransform m_target;
        private CellView.KillEnemyParams m_killParams;

        /// <summary>
        /// Optional callback invoked from the end callback of each flight path's fly effect.
        /// </summary>
        public Action m_FlyFinish;
        private BaseEffect m_currentEffect;
        private string m_key;
        private KillGameElementTaskType m_taskType;
        private string m_soundID;

        /// <summary>
        /// Создает таск, который проигрывает эффект разрушения объекта и уничтожает его.
        /// </summary>
        public KillGameElementTask(GameElementBaseView baseView, CellView.KillEnemyParams killParams)
        {
            // This constructor always selects Destroy. TryChangeType can later switch it, for
            // example to DestroyByExplosion, because Destroy is not a locked flight type.
            m_elementRectTransform = baseView;
            DebugParams = baseView.ToString();
            m_soundID = baseView.m_SoundIDDestroy;
            m_killParams  = killParams;  
            m_taskType = KillGameElementTaskType.Destroy;
        }   

        /// <summary>
        /// Создает таск, который проигрывает эффект полета объекта к указанной цели.
        /// </summary>
        public KillGameElementTask(RectTransform target, GameElementBaseView element, CellView.KillEnemyParams killParams, string key)
        {
            m_target = target;
            m_element = element;
            DebugParams = element.ToString();
            m_key = key;
            m_killParams = killParams;
            // This form fixes FlyToTarget; the overload below takes the type from the caller.
            m_taskType = KillGameElementTaskType.FlyToTarget;
        }

        /// <summary>
        /// Создает таск, который проигрывает эффект полета объекта к указанной цели.
        /// </summary>
        public KillGameElementTask(RectTransform target, GameElementBaseView element, CellView.KillEnemyParams killParams, string key, KillGameElementTaskType taskType)
        {
            m_target = target;
            m_element = element;
            DebugParams = element.ToString();
            m_key = key;
            m_killParams = killParams;
            m_taskType = taskType;
        }

        /// <summary>
        /// Used by derived tasks that override Run and ForceStop with their own fields; none of the
        /// fields here are set.
        /// </summary>
        protected KillGameElementTask()
        {
        }

        public GameElementBaseView GameElement
        {
            get { return m_elementRectTransform; }
        }

        public CellView.KillEnemyParams KillParams
        {
            get { return m_killParams; }
        }

        public KillGameElementTaskType Type
        {
            get { return m_taskType; }
        }

        public override void Run()
        {
            if (m_taskOnPause)
                return;

            // A Run that comes after the task manager reports all tasks executed does nothing and
            // does not complete the task.
            if (GameControllerBase.TaskManager.IsAllTaskExecuted())
                return;

            // A second Run after completion is logged with the cell coordinates, for example
            // "Logic Error in cell - r3c5" for row 3, column 5, and otherwise ignored.
            if (m_taskCompleted)
            {
                Debug.LogError(string.Format("Logic Error in cell - r{0}c{1}", m_killParams.Row, m_killParams.Column));
                return;
            }

            if (OnTaskStart != null)
                OnTaskStart();

            // Hides the element's light-star view unless a light-star fly task is attached to it.
            // m_element is null for the Destroy constructor, so this only acts for flight tasks.
            OffSunOnElement();

            switch (Type)
            {
                case KillGameElementTaskType.Destroy:
                    PlayDestroyEffect();
                    break;
                case KillGameElementTaskType.DestroyByExplosion:
                    PlayDestroyBySuperEffect();
                    break;
                case KillGameElementTaskType.FlyToTarget:
                    PlayFlyToTargetEffect();
                    break;
                case KillGameElementTaskType.FlyToTurn:
                    PlayFlyTurnEffect();
                    break;
                case KillGameElementTaskType.FlyToTargetBear:
                    FlyBearToTargetEffect();
                    break;
                default:
                    // Any enum value outside the five handled ones throws here.
                    throw new NullReferenceException("Неизвестный тип таска на удаление игрового элемента.");
            }
        }

        private void OffSunOnElement()
        {
            if (m_element == null)
                return;

            if (m_element.LigthStartView != null)
                if (m_element.LigthStartView.FlyLightStarTask == null)
                    m_element.LigthStartView.gameObject.SetActive(false);
        }

        public override void ForceStop()
        {
            // Only the most recently started effect is stopped, immediately, and the task manager
            // is notified even if Run never started an effect.
            if (m_currentEffect != null)
                m_currentEffect.Stop(EStopMode.Immediate);

            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }

        public bool TryChangeType(KillGameElementTaskType taskType)
        {
            // Once a task flies an element, its type is fixed. Only Destroy and DestroyByExplosion
            // can be switched, to any type, and the result tells the caller whether the switch
            // happened.
            if (m_taskType == KillGameElementTaskType.FlyToTarget || 
                m_taskType == KillGameElementTaskType.FlyToTurn ||
                m_taskType == KillGameElementTaskType.FlyToTargetBear)
                return false;

            m_taskType = taskType;
            return true;
        }

        private void PlayDestroyEffect()
        {
            m_elementRectTransform.StopElasticMove(true);
            m_elementRectTransform.AddPlayEffect();
            var effect = GameControllerBase.EffectManager.GetEffect<DestroyObjectEffect>();
            // Completion fires from OnProgressAction after this progress delay, 0.5 here and 0.8
            // on the wave path, before the effect ends. The object is destroyed only in the end
            // callback.
            effect.ProgressDelay = 0.5f;
            effect.OnProgressAction = () =>
            {
                m_taskCompleted = true;
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                if (OnTaskCompleted != null)
                    OnTaskCompleted();
            };
            effect.Configure((RectTransform)m_elementRectTransform.transform)
                .Play(null, () =>
                {
                    m_elementRectTransform.RemovePlayEffect();
                    m_elementRectTransform.DestroyGameObject();
                });
            m_currentEffect = effect;
            SoundsAdapter.PlaySound(m_soundID);
        }

        private void PlayDestroyBySuperEffect()
        {
            m_elementRectTransform.StopElasticMove(true);
            m_elementRectTransform.AddPlayEffect();
            var effect = GameControllerBase.EffectManager.GetEffect<DestroyObjectEffect>("DestroyObjectEffect-Wave");
            m_currentEffect = effect;
            effect.ProgressDelay = 0.8f;
            effect.OnProgressAction = () =>
            {
                m_taskCompleted = true;
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                if (OnTaskCompleted != null)
                    OnTaskCompleted();
            };
            effect.Configure((RectTransform)m_elementRectTransform.transform)
                .Play(null, () =>
                {                                  
                    // Destruction is deferred through a zero-delay coroutine call, and the Unity
                    // null check skips it if the view was destroyed in between.
                    CoroutineManager.Instance.SetDelay(0f, () =>
                    {
                        if (m_elementRectTransform != null)
                        {
                            m_elementRectTransform.RemovePlayEffect();
                            m_elementRectTransform.DestroyGameObject();
                        }
                    });
                });
            SoundsAdapter.PlaySound(m_soundID);
        }

        private void FlyBearToTargetEffect()
        {
            m_element.StopElasticMove(true);
            m_element.AddPlayEffect();
            // The task is marked done, targets counted and the kill cell recycled before any
            // animation, so the cell is released while the bear still flies; the background image
            // is hidden for the flight.
            m_taskCompleted = true;
            GameControllerBase.TargetController.UpdateLogicStateTargets(m_key);
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
            GameControllerBase.RecycleController.TryRemoveView<GameElementBaseView>(m_killParams.Row, m_killParams.Column);
            var startPosition = GameControllerBase.EffectController.CreateBearEffect(m_element.transform);
            var effect = GameControllerBase.EffectManager.GetEffect<FlyEffect>("FlyEffect-Bear");
            m_currentEffect = effect;
            m_element.m_Background.enabled = false;
            // The delegate given to Configuration receives the target RectTransform and plays the
            // receive effect there, destroying the element when that ends. The Play end callback
            // runs m_FlyFinish and then updates the view state for m_key.
            effect.Configuration(targetRectTransform =>
            {
                GameControllerBase.EffectManager.GetEffect<ImageEffect>("ImageEffect-Element Receive")
                    .Configurate(targetRectTransform)
                    .Play(null, () =>
                    {
                        m_element.RemovePlayEffect();
                        m_element.DestroyGameObject();
                    });
            }, m_target.position, (RectTransform)m_element.gameObject.transform)
                .Play(null, () =>
                {
                    if (m_FlyFinish != null)
                        m_FlyFinish();
                    GameControllerBase.TargetController.UpdateViewStateTargets(m_key);
                    SoundsAdapter.PlayFlyTargetSound("butterfly");
                });

            if (OnTaskCompleted != null)
                OnTaskCompleted();

            SoundsAdapter.PlaySound("DestroyMatchOrOneElement");
        }

        private void PlayFlyToTargetEffect()
        {
            m_element.StopElasticMove(true);
            m_element.AddPlayEffect();
            m_taskCompleted = true;
            // The order matches the bear path: logic targets first, then the task manager, then
            // recycling at the kill cell. The view state for m_key is updated only when the flight
            // ends.
            GameControllerBase.TargetController.UpdateLogicStateTargets(m_key);
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
            GameControllerBase.RecycleController.TryRemoveView<GameElementBaseView>(m_killParams.Row, m_killParams.Column);
            var effect = GameControllerBase.EffectManager.GetEffect<FlyEffect>("FlyEffect-Element");
            m_currentEffect = effect;
            effect.Configuration(targetRectTransform =>
            {
                GameControllerBase.EffectManager.GetEffect<ImageEffect>("ImageEffect-Element Receive")
                    .Configurate(targetRectTransform)
                    .Play(null, () =>
                    {
                        m_element.RemovePlayEffect();
                        m_element.DestroyGameObject();
                    });
            }, m_target.position, (RectTransform)m_element.gameObject.transform)
                .Play(null, () =>
                {
                    if (m_FlyFinish != null)
                        m_FlyFinish();
                    GameControllerBase.TargetController.UpdateViewStateTargets(m_key);
                    // The sound id is the element model's ToString text, so ElementModel must
                    // still be set when the flight ends.
                    SoundsAdapter.PlayFlyTargetSound(m_element.ElementModel.ToString());
                });

            if (OnTaskCompleted != null)
                OnTaskCompleted();

            SoundsAdapter.PlaySound("DestroyMatchOrOneElement");
        }

        private void PlayFlyTurnEffect()
        {
            m_element.StopElasticMove(true);
            m_element.AddPlayEffect();
            m_taskCompleted = true;
            GameControllerBase.TargetController.UpdateLogicStateTargets(m_key);
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);

            GameControllerBase.RecycleController.TryRemoveView<GameElementBaseView>(m_killParams.Row, m_killParams.Column);
            var campanents = m_element.ElementModel as GameElementChipMoves;
            // This path expects a GameElementChipMoves model. Its level is converted to a turn
            // count that is passed to the effect created on the element's transform.
            var effect = GameControllerBase.EffectController.CreateEffect(m_element.transform, GameElementChipMoves.GetTurnCountByLevel(campanents.Level));
            GameControllerBase.EffectController.CreateEffect(m_element.transform.localPosition);
            var flyEffect = GameControllerBase.EffectManager.GetEffect<FlyEffect>("FlyEffect-ChipMoves");
            m_currentEffect = flyEffect;
            flyEffect.Configuration(targetRectTransform =>
            {
                // The element is hidden on arrival; the turn-count effect object and the element
                // are destroyed only after the chip destroy image effect ends.
                m_element.gameObject.SetActive(false);
                GameControllerBase.EffectManager.GetEffect<ImageEffect>("ImageEffect-DestroyChip")
                    .Configurate(targetRectTransform)
                    .Play(null, () =>
                    {
                        GameObject.Destroy(effect);
                        m_element.RemovePlayEffect();
                        m_element.DestroyGameObject();
                    });
            }, m_target.position, (RectTransform)m_element.gameObject.transform)
                .Play(null, () =>
                {
                    // Unlike the other flights, this end callback does not update the view state
                    // of targets.
                    if (m_FlyFinish != null)
                        m_FlyFinish();
                    SoundsAdapter.PlaySound("FlyToTargetSound");
                });

            if (OnTaskCompleted != null)
                OnTaskCompleted();

            SoundsAdapter.PlayFlyTargetSound(m_element.ElementModel.ToString());
        }
    }
}

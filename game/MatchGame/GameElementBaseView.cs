using System;
using System.Collections.Generic;
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    /// <summary>
    /// Базовое визуальное отображение игрового элемента
    /// </summary>
    public class GameElementBaseView : MonoBehaviour,IHasTrailForFlyEffect
    {
        #region Fields

        /// <summary>
        /// управляет упругим движением элемента
        /// </summary>
        [SerializeField]private ElementMove m_ElementMove;

        /// <summary>
        /// Ид элемента для привязки к CellView (самое удобное)
        /// Его нужно задавать обязательно при создании элементов,
        /// так внутри лог. мод. можно работать с понятием "ид ячейки"
        /// </summary>
        private int m_id;

        /// <summary>
        /// УИ картинка элемента
        /// </summary>
        public Image m_Background;

        #region states

        /// <summary>
        /// лог модель объекта
        /// </summary>
        protected GameElementBase m_ElementModel;

        /// <summary>
        /// Контроллер задачи, его может устанавливать сам объкт если понадобится запустить какие либо анимации 
        /// </summary>
        protected KillObjectTask m_killObjectTask;

        /// <summary>
        /// Контролер задач по уничтожению этого игрового элемента
        /// </summary>
        protected KillGameElementTask m_killGameElementTask;

        #endregion

        /// <summary>
        /// Задать ид можно только 1 раз на протяжении времени существования объекта
        /// </summary>
        private bool m_isIdSetted;

        /// <summary>
        /// sound
        /// </summary>
        [SerializeField]private string m_soundID;

        /// <summary>
        /// Ключ таски хайдинга
        /// </summary>
        private string m_animKey;

        #endregion

        #region Properties

        /// <summary>
        /// Вьюшка подсветки данного элемента лампой
        /// </summary>
        public LightStarView LigthStartView { get; set; }

        /// <summary>
        /// Установленная ли подсвечен object.
        /// </summary>
        public bool IsHighlighted { get; set; }

        /// <summary>
        /// доступ к модели элемнетика
        /// </summary>
        public GameElementBase ElementModel
        {
            get { return m_ElementModel; }
            set { m_ElementModel = value; }
        }

        /// <summary>
        /// Увибрирует ли данный объект при получении удара на основе определенного тайпа
        /// </summary>
        public bool IsShake { get; set; }

        /// <summary>
        /// Контролер задач по уничтожению этого игрового элемента
        /// </summary>
        public KillGameElementTask KillTask
        {
            get { return m_killGameElementTask; }
            set { m_killGameElementTask = value; }
        }

        /// <summary>
        /// Ид объекта без него вообще можно забыть что то визуализировать в игре,
        /// ид устанавливется только  1 раз 
        /// </summary>
        public int Id
        {
            get { return m_id; }
            set
            {
                // A second assignment is silently ignored, so the first id set after creation is
                // the one that sticks for the object's lifetime.
                if (m_isIdSetted == true)
                {
                    return;
                }

                m_isIdSetted = true;
                m_id = value;
            }
        }

        /// <summary>
        /// sound
        /// </summary>
        public string m_SoundIDDestroy { get { return m_soundID; } }

        /// <summary>
        /// Sprite item
        /// </summary>
        public Sprite TrailSprite { get { return m_Background.sprite; } }

        #endregion

        #region methods

        /// <summary>
        /// Полностью скрывает объект.
        /// </summary>
        public void HideElement()
        {
            // Zero scale hides the element while keeping it active, so its tasks and tweens keep
            // running.
            transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Полностью раскрывает объект.
        /// </summary>
        public void ShowElement()
        {
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// проверка может ли объект быть уничтожен
        /// для данного метода было принято решение что бы
        /// внутри объекта учитывалось состояния объкта
        /// </summary>
        /// <param name="killEnemyParams"> параметры для уничтожения объекта</param>
        /// <returns></returns>
        public virtual bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            return m_ElementModel.TryKill();
        }

        /// <summary>
        /// Метод который выполняется после того как убили объект
        /// </summary>
        /// <param name="killParams"> параметры для уничтожения объекта</param>
        public virtual void Kill(CellView.KillEnemyParams killParams)
        {
            // A highlighted element must carry its LightStarView; the light star is killed first
            // and its fly task joins the visual state so both animations are tracked together.
            if (IsHighlighted == true)
            {
                if (LigthStartView == null)
                {
                    throw new NullReferenceException(
                        "Вьюшка объекта рассеяного лампой отсутствует на цветном элементе.");
                }
                LigthStartView.Kill();
                IsHighlighted = false;
                if (killParams.VisualState != null && LigthStartView.FlyLightStarTask != null)
                {
                    killParams.VisualState.Tasks.Add(LigthStartView.FlyLightStarTask);
                }
                // The star is detached from the elastic move before the element's own kill task
                // starts, so later moves of this element no longer drag it.
                RemoveControlledMoveObject(LigthStartView.gameObject);
            }
            // The key is computed while the model is still attached; statistics move the element
            // from "present" to "destroyed" under the same key.
            string statisticKey = GetGameElementStatisticKey();
            GameControllerBase.GameFieldController.Stats.DeleteFromStatistic(statisticKey);
            GameControllerBase.GameFieldController.Stats.AddDestroyStat(statisticKey);
            // Subclasses replace this task after base.Kill by removing it by ID and adding their
            // own, so it must be added here before they run.
            m_killGameElementTask = new KillGameElementTask(this, killParams);
            GameControllerBase.TaskManager.AddTask(m_killGameElementTask);
        }

        /// <summary> Получить ключ элемента игрового поля для записи в статистику </summary>
        protected string GetGameElementStatisticKey()
        {
            // Types not listed fall to the default branch and return an empty key, and a failed
            // cast in a listed case also leaves the key empty.
            string statisticKey = string.Empty;
            GameElementBase.ElementType elementType = m_ElementModel.GetElementType();
            switch (elementType)
            {
                case GameElementBase.ElementType.Super:
                    var element = m_ElementModel as GameElementSuper;
                    if (element != null)
                        statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(element.m_SuperElementType);
                    break;
                case GameElementBase.ElementType.Color6:
                    var colorElement = m_ElementModel as GameElementColor;
                    if (colorElement != null)
                        statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(colorElement.m_Color);
                    break;
                case GameElementBase.ElementType.MultilevelStone:
                    var multilevelStone = m_ElementModel as GameElementMultilevelStone;
                    if (multilevelStone != null)
                        statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(multilevelStone.Level);
                    break;
                case GameElementBase.ElementType.Box:
                    var box = m_ElementModel as BoxModel;
                    if (box != null)
                        statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(box.Level);
                    break;
                case GameElementBase.ElementType.Ice:
                    var ice = m_ElementModel as IceModel;
                    if (ice != null)
                        statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(ice.Level);
                    break;
                case GameElementBase.ElementType.ChipMoves:
                    var amountMovesElement = m_ElementModel as GameElementChipMoves;
                    if (amountMovesElement != null)
                        statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(amountMovesElement);
                    break;
                case GameElementBase.ElementType.Flower:
                    var flowerElement = m_ElementModel as GameElementFlower;
                    if (flowerElement != null)
                        statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(GameElementBase.ElementType.Flower, flowerElement.FlowerColor);
                    break;
                case GameElementBase.ElementType.Stone:
                case GameElementBase.ElementType.Balloon:
                case GameElementBase.ElementType.Weight:
                case GameElementBase.ElementType.Lamp:
                case GameElementBase.ElementType.StarBonus:
                case GameElementBase.ElementType.Granite:
                case GameElementBase.ElementType.Diamond:
                case GameElementBase.ElementType.Sand:
                case GameElementBase.ElementType.CrystalBall:
                case GameElementBase.ElementType.Gun:
                case GameElementBase.ElementType.PearlBank:
                case GameElementBase.ElementType.Bear:
                case GameElementBase.ElementType.Gift:
                case GameElementBase.ElementType.SandBank:
                    statisticKey = GameFieldControllerStatsKeyGenerator.GenerateKey(elementType);
                    break;

                default: return statisticKey;
            }

            return statisticKey;
        }

        /// <summary>
        /// Действия с объектом при касании к нему
        /// </summary>
        /// <param name="touchParams">параметры тача</param>
        public virtual void Touch(TouchController.TouchParams touchParams)
        {
        }

        /// <summary>
        /// специальный метод который запускает анимацию по уничтожению объекта
        /// при викклике этого метода объект уже должен быть логически уничтожен
        /// в Kill для этих целей есть отдельный метод
        /// </summary>
        /// <param name="task"></param>
        public virtual void KillByTaskManager(KillObjectTask task)
        {
            // The model is dropped here because by this point the element is already logically
            // dead; code reading ElementModel afterwards sees null.
            m_killObjectTask = task;
            m_ElementModel = null;
            // Without an Image on the background no tween starts, so the object is never destroyed
            // and OnKillCompleted is never called.
            Image imgComponent = m_Background.gameObject.GetComponent<Image>();
            if (imgComponent != null)
            {
                var color = imgComponent.color;
                var endColor = new UnityEngine.Color(color.r,color.g,color.b,0);
                // The key includes the instance id so fades of different elements never share a
                // tween key and cancel each other.
                m_animKey = string.Format("killobject_{0}", gameObject.GetInstanceID());
                m_Background.gameObject.Tween(
                    m_animKey,
                    color,
                    endColor,
                    0.4f,
                    TweenScaleFunctions.Linear,
                    t => { imgComponent.color = t.CurrentValue; },
                    t =>
                    {
                        // Destruction and task completion happen only when the 0.4 second fade
                        // reaches alpha 0.
                        Destroy(gameObject);
                        if (m_killObjectTask != null)
                        {
                            m_killObjectTask.OnKillCompleted();

                        }
                    });
            }
        }

        /// <summary> Форсировать конец анимации </summary>
        public virtual void ForceCancelKillByTaskManager()
        {
            if (string.IsNullOrEmpty(m_animKey) == false)
            {
                // Stopping with Complete runs the completion callback, so a forced cancel still
                // destroys the object and signals the kill task.
                TweenFactory.RemoveTweenKey(m_animKey, TweenStopBehavior.Complete);
                m_animKey = null;
            }
        }

        /// <summary>
        /// Немедленное уничтожение объекта без запуска задач
        /// </summary>
        public virtual void ForceKill()
        {
            // The key is computed but not used, so no statistics change on a forced kill.
            GetGameElementStatisticKey();
            m_ElementModel = null;
            Destroy(gameObject);
        }

        /// <summary>
        /// Получить копию данного объекта
        /// </summary>
        public virtual GameObject GetCopy()
        {
            // A copy is a bare Image with the same sprite and transform, carrying none of this
            // view's components or behaviour.
            string name = gameObject.name.Replace("Clone", "NotInstantiatedClone");
            var newGameObject = new GameObject(name, new Type[] {typeof(Image)});
            newGameObject.transform.SetParent(gameObject.transform.parent, false);
            newGameObject.transform.localPosition = gameObject.transform.localPosition;
            newGameObject.transform.localScale = gameObject.transform.localScale;
            newGameObject.transform.localRotation = gameObject.transform.localRotation;
            newGameObject.GetComponent<RectTransform>().sizeDelta = gameObject.GetComponent<RectTransform>().sizeDelta;
            newGameObject.GetComponent<Image>().sprite = m_Background.sprite;
            return newGameObject;
        }

        /// <summary>
        /// метод который вызывается менеджером заготовок при получения заготовленного объекта
        /// </summary>
        public virtual void OnObjectAcquired()
        {
        }

        /// <summary>
        /// метод используется менеджером заготовок при освобождении объекта
        /// </summary>
        public virtual void OnObjectReleased(int row, int column)
        {
        }

        /// <summary>
        /// Остановить задачу движения элемента
        /// </summary>
        /// <param name="isForce"></param>
        public void StopElasticMove(bool isForce = true)
        {
            if (m_ElementMove == null)
            {
                return;
            }
            if (isForce)
            {
                m_ElementMove.ForceStop();
            }
            else
            {
                m_ElementMove.Stop();
            }
        }

        /// <summary>
        /// Запустить задачу движения элемента
        /// </summary>
        public void StartElasticMove()
        {
            if (m_ElementMove == null)
            {
                return;
            }
            m_ElementMove.StartMove();
        }

        /// <summary>
        /// Вызвать анимацию невозможного обмена для данного игрового элемента
        /// </summary>
        /// <param name="_direction">Desirable direction</param>
        public void NoPossibilityOfSwap(SwapElementsController.Direction _direction)
        {
            if (m_ElementMove == null)
            {
                return;
            }
            m_ElementMove.ImpossibleSwap(_direction);
        }

        public void AddControlledMoveObject(GameObject obj)
        {
            // Unlike the other move helpers, these two have no null check on the move component.
            m_ElementMove.ControlledObjectsList.Add(obj);
        }

        public void RemoveControlledMoveObject(GameObject obj)
        {
            m_ElementMove.ControlledObjectsList.Remove(obj);
        }

        public void SwitchMovePreset(string name = "default")
        {
            if (m_ElementMove == null)
            {
                return;
            }
            m_ElementMove.SwitchPresetTo(name, false);
        }

        #endregion

        #region Play Effects

        public int PlayEffectCount { get; private set; }

        public bool IsGameObjectDestroy { get; private set; }

        public void AddPlayEffect()
        {
            // Effects playing on this element hold off destruction until each one calls
            // RemovePlayEffect.
            ++PlayEffectCount;
        }

        public void RemovePlayEffect()
        {
            --PlayEffectCount;
            // Destruction requested while effects ran is carried out when the last effect ends.
            if (IsGameObjectDestroy && PlayEffectCount <= 0) 
                Destroy(gameObject);
        }

        public void DestroyGameObject()
        {
            IsGameObjectDestroy = true;
            // With no active effects destruction is immediate; otherwise it waits for the count to
            // fall to zero.
            if (PlayEffectCount == 0)
                Destroy(gameObject);
        }

        #endregion
    }
}

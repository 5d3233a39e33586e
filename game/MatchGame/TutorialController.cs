/*
 * Runs the in-level tutorial for a match-3 field. It shows step and monitor descriptions as a dark
 * fade with holes over chosen cells, arrows, bonus-panel highlights and a dialog. The expected
 * order is Prepare, then Init, which locks swapping and about 0.2 s later runs the first
 * TryUpdate. After that, each TryUpdate advances a game-step counter and looks for a monitor or
 * step to show. FinishTutorialStep either shows the next sub-step of the same game step or ends
 * the tutorial. While a step is active, IsRaycastLocationValid and IsClickAllowedForCell use the
 * registered hole regions to decide which clicks reach the field beneath the fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Adapters;
using DG.Tweening;
using static MatchGame.GameObjectsFactory;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace MatchGame
{

    /// <summary>
    /// The ICanvasRaycastFilter part lets this object's fade image ignore clicks over allowed
    /// regions, so those clicks reach what lies under it.
    /// </summary>
    public class TutorialController : UIBehaviour, ICanvasRaycastFilter
    {

        /// <summary>
        /// Pairs a hole created over a cell with that cell's row and column, so both raycast
        /// filtering and cell click checks can use the same entry.
        /// </summary>
        private struct AllowClickRegions
        {
            public RectTransform m_rectTransform;
            public int m_row, m_col;
        }

        /// <summary>
        /// Wraps the mask rect of a bonus-panel element that clicks may reach while a step is
        /// active.
        /// </summary>
        private struct UIClickRegions
        {
            public RectTransform m_rectTransform;
        }

        [Header("Prefab for create hole")] public GameObject m_holePrefab;
        [SerializeField] private GameObject m_arrowPrefab;
        [SerializeField] private GameObject m_doubleArrowPrefab;

        [Tooltip("Бонус звезда")] [SerializeField]
        private TutorialElement m_bonusStar;

        [Tooltip("трансформ ходов/таймера")] [SerializeField]
        private TutorialElement m_turnsTimer;

        [Tooltip("Бонус бомба")] [SerializeField]
        private TutorialElement m_bombBonus;

        [Tooltip("трансформ монет")] [SerializeField]
        private TutorialElement m_points;

        [Tooltip("объекты целей")] [SerializeField]
        private List<TutorialElement> m_targets = new List<TutorialElement>();

        [Tooltip("текст ля продолжения шага")] [SerializeField]
        private Text m_continueText;

        [Tooltip("skip all tutorials")] [SerializeField]
        private Text m_skipText;

        [Tooltip("позрачный фон для продолжения без фэйда")] [SerializeField]
        private RectTransform m_clickableBcg;

        [Tooltip(
             "указываем камеру, которая отображает м3. только для города, т.к. в эдиторе берется камера с тегом MainCamera")]
        [SerializeField]
        private Camera m_camera;

        /// <summary>
        /// Set by Upgrade only for bonus-panel highlights. FinishTutorialStep resets it to None.
        /// IsRaycastLocationValid reads it to let clicks through to the bomb bonus.
        /// </summary>
        public TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType StepType { get; private set; }

        private Image m_imageFade;

        private TutorialDescription m_description;
        public TutorialDescription Description => m_description;

        /// <summary>
        /// Holes over cells that accept clicks. ClearClickRegions destroys their objects.
        /// </summary>
        private List<AllowClickRegions> m_allowClickRegions = new List<AllowClickRegions>();
        /// <summary>
        /// Entries here are left alone by ClearClickRegions and ClearRegions; only ClearBombEffect
        /// empties this list.
        /// </summary>
        private List<UIClickRegions> m_allowClickUIRegions = new List<UIClickRegions>();
        /// <summary>
        /// Arrows and non-clickable holes. They are shown but not registered as click targets, and
        /// ClearRegions destroys them.
        /// </summary>
        private List<RectTransform> m_disallowClickRegions = new List<RectTransform>();
        /// <summary>
        /// Panel elements whose tutorial look was switched on. ClearRegions switches each one off
        /// again.
        /// </summary>
        private List<TutorialElement> m_tutorialElements = new List<TutorialElement>();
        /// <summary>
        /// Counts TryUpdate calls. It starts at -1, so the first call looks at game step 0.
        /// </summary>
        private int m_tutorialSteps = -1;
        /// <summary>
        /// True from Upgrade until FinishTutorialStep or Clear. While it is true, no new monitor or
        /// step is picked up.
        /// </summary>
        private bool m_IsActivate;
        /// <summary>
        /// Copy of the active step's press-to-continue flag. When true, the fade catches every
        /// click and OnFadeClick ends the step.
        /// </summary>
        private bool m_isClickable;

        public bool IsActivate => m_IsActivate;

        private List<StarMonitorSettingsDescription> m_monitors;

        private List<TutorialStepDescription> m_currentStep;
        /// <summary>
        /// Number of sub-steps that share the current game step id; -1 means none is pending.
        /// </summary>
        private int m_subStepsCount;
        /// <summary>
        /// Index of the next sub-step to show. Upgrade increments it after each shown step.
        /// </summary>
        private int m_currentSubStep;

        private Animator m_anuimator;
        private PlayableDirector m_playableDirector;

        /// <summary>
        /// Copies the monitors into a list because CheckMonitorTutorial removes each monitor once
        /// it is shown. Must run before Init, which reads Description.
        /// </summary>
        public void Prepare(TutorialDescription description)
        {
            m_description = description;
            if (m_description.m_Monitors != null)
                m_monitors = m_description.m_Monitors.ToList();
            else
                m_monitors = new List<StarMonitorSettingsDescription>();
        }

        /// <summary>
        /// Moves the tutorial borders view onto the field, grabs this object's Image as the fade,
        /// and resets any leftover regions and borders. It also locks swapping until
        /// FirstDelayUpdate has shown the first step.
        /// </summary>
        public void Init()
        {
            m_clickableBcg.gameObject.SetActive(false);
            UiController.Instance.m_TutorialBordersView.transform.position =
                UiController.Instance.m_GameFieldView.transform.position;
            if (Description.m_Steps == null || Description.m_Steps.Length == 0)
            {
                if (Description.m_Monitors == null || Description.m_Monitors.Length == 0)
                    m_clickableBcg.gameObject.SetActive(false);
            }

            // The fade must be a raycast target, or IsRaycastLocationValid would never be asked
            // and clicks outside the holes would not be blocked.
            m_imageFade = GetComponent<Image>();
            m_imageFade.raycastTarget = true;
            m_continueText.text = LocalizationAdapter.GetString("match3.tutorial.press_to_continue");
            m_skipText.text = LocalizationAdapter.GetString("match3.skip.all.tutorial");

            ClearClickRegions();
            ClearRegions();
            GameControllerBase.BordersController.ClearBorders(BordersController.CellType.TutorialCell);
            GameControllerBase.SwapElementsController.Lock();

            m_anuimator = GetComponent<Animator>();
            m_playableDirector = GetComponent<PlayableDirector>();

            // The first step is delayed so it does not run in the same frame as setup.
            StartCoroutine(FirstDelayUpdate());
        }

        /// <summary>
        /// After 0.2 s, runs the first TryUpdate (counter -1 to 0) and then unlocks swapping, which
        /// was locked in Init.
        /// </summary>
        private IEnumerator FirstDelayUpdate()
        {
            yield return new WaitForSeconds(.2f);

            TryUpdate();
            GameControllerBase.SwapElementsController.Unlock();
        }

        /// <summary>
        /// When no step is active, every cell accepts clicks. While one is active, only cells
        /// registered through CreateClickRegion or CreateClickRegionForBombBonus do, so an empty
        /// list blocks every cell.
        /// </summary>
        public bool IsClickAllowedForCell(CellView cell)
        {
            if (!m_IsActivate)
                return true;
            var row = cell.CellModel.m_row;
            var column = cell.CellModel.m_column;
            foreach (var allowClickRegion in m_allowClickRegions)
            {
                if (row == allowClickRegion.m_row && column == allowClickRegion.m_col)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Ignored unless a step is active and the dialog has fully opened, so clicks during the
        /// dialog's opening do nothing. Removes the current step's holes, arrows and borders, then
        /// shows the next sub-step if one is left, or resets the sub-step counters.
        /// </summary>
        public void FinishTutorialStep()
        {
            if (!m_IsActivate || !TutorialAdapter.IsTutorialDialogCompletelyOpen())
                return;
            StepType = TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.None;

            TutorialAdapter.TutorialDialogHide();
            m_continueText.gameObject.SetActive(false);

            m_IsActivate = false;
            m_isClickable = false;
            m_imageFade.enabled = false;

            ClearClickRegions();
            ClearRegions();
            GameControllerBase.BordersController.ClearBorders(BordersController.CellType.TutorialCell);

            // Example: with three sub-steps, Upgrade has raised m_currentSubStep to 1 after
            // showing index 0. Since 3 > 1, index 1 is shown next; after index 2, 3 > 3 fails and
            // the else branch runs.
            if (m_subStepsCount > m_currentSubStep)
            {
                var stepDescription = m_currentStep[m_currentSubStep];
                Upgrade(stepDescription);
            }
            else
            {
                m_clickableBcg.gameObject.SetActive(false);
                m_currentSubStep = 0;
                m_subStepsCount = -1;
            }
        }

        /// <summary>
        /// Each call counts as one game step. Monitors are checked before steps, so if a monitor
        /// activates, CheckStepTutorial returns at once and the steps for that counter value are
        /// not looked up at any later count.
        /// </summary>
        public void TryUpdate()
        {
            m_tutorialSteps++;
            GameControllerBase.SwapElementsController.CancelClick();
            CheckMonitorTutorial();
            CheckStepTutorial();
        }

        /// <summary>
        /// Takes the first monitor whose game step id is at or below the counter and whose monitor
        /// step highlights more than one cell. It removes that monitor and shows it. Monitors that
        /// do not qualify stay in the list for later calls.
        /// </summary>
        private void CheckMonitorTutorial()
        {
            if (m_IsActivate)
                return;
            if (m_monitors.Count == 0)
                return;
            for (int i = 0; i < m_monitors.Count; i++)
            {
                var monitor = m_monitors[i];
                if (monitor.m_GameStepId > m_tutorialSteps)
                    continue;

                var monitorStep = ScriptableStarMonitor.GetMonitorStep(monitor);
                if (monitorStep.m_HighlightedCells != null && monitorStep.m_HighlightedCells.Length > 1)
                {
                    // Removing inside the loop is fine because the method returns right after.
                    m_monitors.Remove(monitor);
                    Upgrade(monitorStep);
                    return;
                }
            }
        }

        /// <summary>
        /// Collects every step whose string id equals the counter, for example "0" on the first
        /// call, and shows the first one. The rest are shown one by one through FinishTutorialStep.
        /// </summary>
        private void CheckStepTutorial()
        {
            if (m_IsActivate)
                return;
            if (m_description.m_Steps == null)
                return;

            m_currentStep = m_description.m_Steps.ToList()
                .FindAll(s => s.m_GameStepId.Equals(m_tutorialSteps.ToString()));
            m_subStepsCount = m_currentStep.Count;
            if (m_subStepsCount == 0)
            {
                // No step for this count: mark nothing pending, and drop the fade unless a bonus
                // is in use, which keeps its own fade.
                m_subStepsCount = -1;
                m_currentStep = null;
                if (!GameControllerBase.BonusController.IsAnyBonusActive())
                    m_imageFade.enabled = false;
                return;
            }

            var stepDescription = m_currentStep[m_currentSubStep];
            Upgrade(stepDescription);
        }

        /// <summary>
        /// Shows one step. It sets the fade and press-to-continue state, cuts holes and borders for
        /// the highlighted cells, highlights panel elements, places arrows, sends the step's
        /// analytics id and opens the dialog. Then it advances the sub-step index that
        /// FinishTutorialStep reads.
        /// </summary>
        private void Upgrade(TutorialStepDescription step)
        {
            m_IsActivate = true;
            m_imageFade.enabled = step.m_CreateFade;
            m_isClickable = step.m_PressToContinue;
            m_continueText.gameObject.SetActive(m_isClickable);

            if (step.m_HighlightedCells != null)
            {
                foreach (TutorialStepDescription.TutorialHighlightedCellDescription highlightedCell in step
                    .m_HighlightedCells)
                {
                    var cell = GameControllerBase.GameFieldController.GetCellView(highlightedCell.m_CellRow,
                        highlightedCell.m_CellColumn);
                    // Only cells of type Active become clickable holes. The others go to the
                    // disallow list and are shown without accepting clicks.
                    CreateHole(cell, highlightedCell.m_CellType == TutorialGameHighlightedCellView.HighlightedCellType.Active);
                    MakeBordersForCell(cell);
                }

                // Borders are built once, after every highlighted cell has been added through
                // MakeBordersForCell.
                GameControllerBase.BordersController.CreateBorders(BordersController.CellType.TutorialCell);
            }

            if (step.m_HighlightedObjects != null)
            {
                foreach (var highlightedObject in step.m_HighlightedObjects)
                {
                    switch (highlightedObject)
                    {
                        case TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.Goal:
                            foreach (var target in m_targets)
                            {
                                if (!target.gameObject.activeInHierarchy)
                                    continue;
                                // Every visible goal is highlighted with an arrow. The 3/3 offsets
                                // put the arrow closer to the goal than the 2/2 used for other
                                // panel elements.
                                CreateClickRegionForBonusPanelElements(target, true, 3f, 3f);
                            }

                            StepType = TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.Goal;
                            break;
                        case TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.BombBonus:
                            if (IsBonusAvailable(BonusActivityModel.BonusType.SecondLevelBonus))
                                CreateClickRegionForBonusPanelElements(m_bombBonus, true, 2f, 2f);
                            StepType = TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType
                                .BombBonus;
                            break;
                        case TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.Steps:
                            CreateClickRegionForBonusPanelElements(m_turnsTimer, true, 2f, 2f);
                            StepType = TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.Steps;
                            break;
                        case TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.Star:
                            if (IsBonusAvailable(BonusActivityModel.BonusType.Star))
                                CreateClickRegionForBonusPanelElements(m_bonusStar, true, 2f, 2f);
                            StepType = TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.Star;
                            break;
                        case TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.Points:
                            if (IsBonusAvailable(BonusActivityModel.BonusType.Points))
                                CreateClickRegionForBonusPanelElements(m_points, true, 2f, 2f);
                            StepType = TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType
                                .Points;
                            break;
                    }
                }
            }

            if (step.m_SingleArrows != null)
            {
                foreach (var singleArrow in step.m_SingleArrows)
                {
                    Debug.LogError("====>>SingleArrow:" + singleArrow.m_ClickFinger);
                    var instance = Instantiate(m_arrowPrefab, gameObject.transform);
                    var finger = instance.transform.Find("Finger").GetComponent<Image>();
                    finger.gameObject.SetActive(singleArrow.m_ClickFinger);
                    var cell = GameControllerBase.GameFieldController.GetCellView(singleArrow.m_RowToPoint,
                        singleArrow.m_ColumnToPoint);
                    RectTransform rectSource = cell.GetComponent<RectTransform>();
                    RectTransform tutRect = instance.GetComponent<RectTransform>();
                    // ConvertPosition also resizes the arrow to the cell's size, so the shifts
                    // below move it by exactly one cell. A Left arrow, for example, sits one
                    // cell-width left of the target.
                    var pos = ConvertPosition(rectSource, tutRect);
                    switch (singleArrow.m_Side)
                    {
                        case TutorialGameSingleArrowView.TutorialSingleArrowType.Left:
                            pos.x -= tutRect.rect.width;
                            finger.transform.localPosition = new Vector3(115, -30, 0);
                            break;
                        case TutorialGameSingleArrowView.TutorialSingleArrowType.Right:
                            pos.x += tutRect.rect.width;
                            // The arrow is rotated to point at the cell, and the finger is turned
                            // by the opposite angle so it stays upright. The local offsets then
                            // place it on the rotated arrow.
                            tutRect.eulerAngles = new Vector3(0, 0, 180);
                            finger.transform.localEulerAngles = new Vector3(0, 0, -180);
                            finger.transform.localPosition = new Vector3(-35, -30, 0);
                            break;
                        case TutorialGameSingleArrowView.TutorialSingleArrowType.Top:
                            pos.y += tutRect.rect.height;
                            tutRect.eulerAngles = new Vector3(0, 0, 270);
                            finger.transform.localEulerAngles = new Vector3(0, 0, -270);
                            finger.transform.localPosition = new Vector3(40, -110, 0);
                            break;
                        case TutorialGameSingleArrowView.TutorialSingleArrowType.Bottom:
                            pos.y -= tutRect.rect.height;
                            tutRect.eulerAngles = new Vector3(0, 0, 90);
                            finger.transform.localEulerAngles = new Vector3(0, 0, -90);
                            finger.transform.localPosition = new Vector3(40, -45, 0);
                            break;
                    }

                    tutRect.localPosition = pos;
                    m_disallowClickRegions.Add(tutRect);
                }
            }

            if (step.m_DoubleArrows != null)
            {
                foreach (var doubleArrow in step.m_DoubleArrows)
                {
                    var instance = Instantiate(m_doubleArrowPrefab, gameObject.transform);
                    var finger = instance.transform.Find("Finger").GetComponent<Image>();
                    // The cell is looked up with the first element's Y as row and X as column.
                    var cell = GameControllerBase.GameFieldController.GetCellView(doubleArrow.m_FirstElementY,
                        doubleArrow.m_FirstElementX);
                    RectTransform rectSource = cell.transform as RectTransform;
                    RectTransform tutRect = instance.GetComponent<RectTransform>();
                    var pos = ConvertPosition(rectSource, tutRect);
                    var from = Vector3.zero;
                    // Same column means a vertical swap. The arrow moves half a cell toward the
                    // second element, for example with height 100, first Y 3 and second Y 2 it
                    // moves by -50, and it is turned 90 degrees.
                    if (doubleArrow.m_FirstElementX == doubleArrow.m_SecondElementX)
                    {
                        pos.y += doubleArrow.m_FirstElementY > doubleArrow.m_SecondElementY
                            ? rectSource.rect.height / -2
                            : rectSource.rect.height / 2;
                        tutRect.eulerAngles = new Vector3(0, 0, 90);
                        finger.transform.localEulerAngles = new Vector3(0, 0, -90);
                    }

                    // Same row means a horizontal swap, handled the same way with half the cell's
                    // width, and the arrow is left unrotated.
                    if (doubleArrow.m_FirstElementY == doubleArrow.m_SecondElementY)
                    {
                        pos.x += doubleArrow.m_FirstElementX > doubleArrow.m_SecondElementX
                            ? rectSource.rect.width / -2
                            : rectSource.rect.width / 2;
                        tutRect.eulerAngles = Vector3.zero;
                        finger.transform.localEulerAngles = Vector3.zero;
                    }

                    tutRect.localPosition = pos;
                    m_disallowClickRegions.Add(tutRect);
                    // The finger starts half a cell-width right of center, slides over 1 s to half
                    // a width left, then fades out over 1 s. SetLoops(-1) repeats this endlessly
                    // until ClearRegions destroys the arrow.
                    finger.transform.localPosition = new Vector3(rectSource.rect.width / 2, 0, 0);
                    from = new Vector3(rectSource.rect.width / -2, 0, 0);
                    var sequence = DOTween.Sequence();
                    sequence.Append(finger.transform.DOLocalMove(from, 1f, false).SetEase(Ease.Linear));
                    sequence.Append(finger.DOFade(0f, 1f).SetEase(Ease.Linear));
                    sequence.SetLoops(-1);
                    DOTween.Play(sequence);
                }
            }

            Adapters.AnalyticsAdapter.SubmitAnalytics(step.m_AnalyticsId);

            // The dialog opens only when the step has preview text. Its percentages are fractions
            // of the screen, for example 0.5 on a 1080-pixel-wide screen gives x = 540. That point
            // is turned into world space with m_camera.
            if (!string.IsNullOrEmpty(step.m_Dialog.m_PreviewText))
            {
            	var percentX = Screen.width * step.m_Dialog.m_PercentX;
            	var percentY = Screen.height *  step.m_Dialog.m_PercentY;
                var pos3 = new Vector3(percentX, percentY, 0);
                Vector3 pos2 = m_camera.ScreenToWorldPoint(pos3);
                var text = LocalizationAdapter.GetTutorialString(step.m_Dialog.m_LocalizationId, step.m_Dialog.m_PreviewText);
                TutorialAdapter.TutorialDialogShow(pos2, text, step.m_Dialog.m_flip);
            }

            // Must follow all setup, because FinishTutorialStep uses this index to choose the next
            // sub-step.
            m_currentSubStep++;

            PlayAnimator(true);
            // The background is turned off again only when a step list runs out, or in Clear.
            m_clickableBcg.gameObject.SetActive(true);
        }

        //--------------------------------------//
        //                БОНУСЫ               //
        //-----------------------------------//
        public void InitActiveBonuses()
        {
            InitM3Patterns();
            InitGameBonuses();
            InitStarBonus();
            InitPreGameBonuses();
            InitPoints();
        }

        private void InitM3Patterns()
        {
            PatternsDescription.PreparePatterns(m_description.m_GlobalSettings.m_BonusesActivity);
        }

        private void InitGameBonuses()
        {
            GameControllerBase.BonusController.Prepare(m_description.m_GlobalSettings.m_BonusesActivity);
        }

        private void InitStarBonus()
        {
            GameControllerBase.StarBonusController.Init(m_description.m_GlobalSettings.m_BonusesActivity);
        }

        private void InitPreGameBonuses()
        {
        }

        /// <summary>
        /// Uses only the first Points entry. If there is none, the element keeps whatever active
        /// state it already had.
        /// </summary>
        private void InitPoints()
        {
            foreach (var bonus in m_description.m_GlobalSettings.m_BonusesActivity)
            {
                if (bonus.m_BonusType == BonusActivityModel.BonusType.Points)
                {
                    m_points.gameObject.SetActive(bonus.m_IsActive);
                    break;
                }
            }
        }

        /// <summary>
        /// Follows the points element's visibility set by InitPoints. Since activeInHierarchy is
        /// used, a hidden parent also makes this false.
        /// </summary>
        public bool IsCalculatePoints()
        {
            return m_points.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// This and the next three lookups read the first bonus activity entry of the given type in
        /// the level's global settings.
        /// </summary>
        public bool IsBonusAvailable(BonusActivityModel.BonusType bonusType)
        {
            return Array
                .Find(m_description.m_GlobalSettings.m_BonusesActivity,
                    b => b.m_BonusType == bonusType).m_IsActive;
        }

        public bool IsRestoringBonusEveryLaunch(BonusActivityModel.BonusType bonusType)
        {
            return Array
                .Find(m_description.m_GlobalSettings.m_BonusesActivity,
                    b => b.m_BonusType == bonusType).m_RestoreEveryLaunch;
        }

        public bool IsStartingBonusInTutorial(BonusActivityModel.BonusType bonusType)
        {
            return Array
                .Find(m_description.m_GlobalSettings.m_BonusesActivity,
                    b => b.m_BonusType == bonusType).m_ShowTutorial;
        }

        public string GetStartingBonusTutorialTerm(BonusActivityModel.BonusType bonusType)
        {
            return Array
                .Find(m_description.m_GlobalSettings.m_BonusesActivity,
                    b => b.m_BonusType == bonusType).m_TutorialLocalizationKey;
        }

        #region Interactions

        /// <summary>
        /// False means the fade ignores this click, so it reaches whatever is beneath. That happens
        /// inside an allowed UI or cell region, or over the bomb bonus during a BombBonus step, but
        /// only when the step is not press-to-continue. In every other case the fade takes the
        /// click.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            var isValid = true;

            for (int i = 0; i < m_allowClickUIRegions.Count; i++)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(m_allowClickUIRegions[i].m_rectTransform, sp,
                        eventCamera) && !m_isClickable)
                    return false;
            }

            for (int i = 0; i < m_allowClickRegions.Count; i++)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(m_allowClickRegions[i].m_rectTransform, sp,
                        eventCamera) && !m_isClickable)
                    return false;
            }

            if (!m_isClickable && StepType ==
                TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType.BombBonus &&
                RectTransformUtility.RectangleContainsScreenPoint(m_bombBonus.GetMaskRect(), sp, eventCamera))
                return false;

            return isValid;
        }

        /// <summary>
        /// Destroys the clickable hole objects. After this, IsClickAllowedForCell refuses every
        /// cell while a step is active.
        /// </summary>
        private void ClearClickRegions()
        {
            for (var i = 0; i < m_allowClickRegions.Count; i++)
            {
                Destroy(m_allowClickRegions[i].m_rectTransform.gameObject);
            }

            m_allowClickRegions.Clear();
        }

        /// <summary>
        /// Destroys the arrows and non-clickable holes, and switches off the tutorial look on
        /// highlighted panel elements.
        /// </summary>
        private void ClearRegions()
        {
            for (var i = 0; i < m_disallowClickRegions.Count; i++)
            {
                Destroy(m_disallowClickRegions[i].gameObject);
            }

            m_disallowClickRegions.Clear();
            foreach (var element in m_tutorialElements)
            {
                element.DisableTutorFor();
            }

            m_tutorialElements.Clear();
        }

        /// <summary>
        /// Creates a hole the size of the rect and places it on top of it. A clickable hole with no
        /// arrow is registered with its cell's row and column. Any other hole is only shown. With
        /// isNeedArrow, an arrow turned 180 degrees is placed just right of the rect.
        /// </summary>
        private void CreateClickRegion(CellView cellview, RectTransform rt = null, bool isClickable = true,
            bool isNeedArrow = false)
        {
            var instance = Instantiate(m_holePrefab, gameObject.transform);
            RectTransform tutRect = instance.GetComponent<RectTransform>();
            if (rt == null)
                return;
            var pos = ConvertPosition(rt, tutRect);

            if (isClickable && !isNeedArrow)
            {
                var clickData = new AllowClickRegions();
                clickData.m_rectTransform = tutRect;
                clickData.m_col = cellview.CellModel.m_column;
                clickData.m_row = cellview.CellModel.m_row;
                m_allowClickRegions.Add(clickData);
            }
            else
                m_disallowClickRegions.Add(tutRect);

            if (isNeedArrow)
            {
                var arrowInstance = Instantiate(m_arrowPrefab, gameObject.transform);
                RectTransform arrowRect = arrowInstance.GetComponent<RectTransform>();
                pos.x += rt.rect.width / 2;
                // Half the rect's width plus half the arrow's width puts the arrow's center so
                // that its edge meets the rect's right edge.
                pos.x += arrowRect.rect.width / 2;
                arrowRect.localPosition = pos;
                arrowRect.eulerAngles = new Vector3(0, 0, 180);
                m_disallowClickRegions.Add(arrowRect);
            }
        }

        /// <summary>
        /// Registers a clickable hole over one cell for the bomb bonus, and adds the cell to the
        /// tutorial borders.
        /// </summary>
        public void CreateClickRegionForBombBonus(CellView cellview)
        {
            var instance = Instantiate(m_holePrefab, gameObject.transform);
            RectTransform tutRect = instance.GetComponent<RectTransform>();
            RectTransform rt = cellview.GetComponent<RectTransform>();
            if (rt == null)
                return;
            var pos = ConvertPosition(rt, tutRect);

            var clickData = new AllowClickRegions();
            clickData.m_rectTransform = tutRect;
            clickData.m_col = cellview.CellModel.m_column;
            clickData.m_row = cellview.CellModel.m_row;
            m_allowClickRegions.Add(clickData);

            MakeBordersForCell(cellview);
        }

        /// <summary>
        /// Switches on the element's tutorial look and records it for ClearRegions, then returns
        /// its mask rect. A null element returns null and changes nothing. The optional arrow sits
        /// right of the element, turned 180 degrees.
        /// </summary>
        private RectTransform CreateClickRegionForBonusPanelElements(TutorialElement tutorialElement, bool isNeedArrow = false, float xArrowOffset = 2f, float yArrowOffset=2f)
        {
            if (tutorialElement == null)
                return null;
            tutorialElement.EnableTutorFor();

            m_tutorialElements.Add(tutorialElement);

            var rectTransform = tutorialElement.GetMaskRect();


            if (isNeedArrow)
            {
                var arrowInstance = Instantiate(m_arrowPrefab, gameObject.transform);
                RectTransform arrowRect = arrowInstance.GetComponent<RectTransform>();
                var corners = new Vector3[4];
                rectTransform.GetWorldCorners(corners);
                Vector3 pos = corners[0];
                pos = transform.InverseTransformPoint(pos);

                // Bottom-left corner plus half the size gives the element's center in this
                // object's local space.
                pos.x += rectTransform.rect.width / 2;
                pos.y += rectTransform.rect.height / 2;

                // The rect's width is divided by xArrowOffset and the arrow's width by
                // yArrowOffset. With the defaults 2 and 2, an element 120 wide and an arrow 80
                // wide give 60 + 40 = 100 right of center, so the two edges meet. With 3 and 3 the
                // shift is 40 + 26.7, a little closer.
                pos.x += rectTransform.rect.width / xArrowOffset;
                pos.x += arrowRect.rect.width / yArrowOffset;


                arrowRect.localPosition = pos;
                arrowRect.eulerAngles = new Vector3(0, 0, 180);
                m_disallowClickRegions.Add(arrowRect);
            }
            return rectTransform;
        }

        /// <summary>
        /// Takes the source's bottom-left world corner, moves it into this object's local space and
        /// adds half the source's width and height to reach its center. It places the target there,
        /// copies the source's size and rotation onto it, and returns the position so callers can
        /// shift it further. The source's width and height are used as units of this object's local
        /// space.
        /// </summary>
        private Vector3 ConvertPosition(RectTransform from, RectTransform to)
        {
            var corners = new Vector3[4];
            from.GetWorldCorners(corners);
            Vector3 pos = corners[0];
            to.sizeDelta = new Vector2(from.rect.width, from.rect.height);
            to.eulerAngles = from.eulerAngles;
            pos = transform.InverseTransformPoint(pos);
            pos.x += from.rect.width / 2;
            pos.y += from.rect.height / 2;
            to.localPosition = pos;
            return pos;
        }

        /// <summary>
        /// A cell with no RectTransform gets no hole.
        /// </summary>
        public void CreateHole(CellView cellview, bool isClickable = true)
        {
            RectTransform rt = cellview.GetComponent<RectTransform>();
            if (rt == null)
                return;
            CreateClickRegion(cellview, rt, isClickable);
        }

        #endregion

        /// <summary>
        /// Ends all tutorials for the level. It nulls the description's steps and monitors, so
        /// later TryUpdate calls find nothing, and resets every counter to its starting value. On a
        /// loaded level, it also sets the turn from which bonuses may be created to the current
        /// turn and starts the start bonus.
        /// </summary>
        public void Clear()
        {
            TutorialAdapter.TutorialDialogForceHide();
            m_continueText.gameObject.SetActive(false);

            m_IsActivate = false;
            m_isClickable = false;
            m_description.m_Steps = null;
            m_monitors.Clear();
            m_description.m_Monitors = null;
            if (m_imageFade != null)
                m_imageFade.enabled = false;
            m_clickableBcg.gameObject.SetActive(false);
            m_tutorialSteps = -1;
            m_currentSubStep = 0;
            m_subStepsCount = -1;
            ClearClickRegions();
            ClearRegions();
            GameControllerBase.BordersController.ClearBorders(BordersController.CellType.TutorialCell);

            if (!GameControllerBase.GameFieldController.IsLevelLoaded)
                return;
            GameControllerBase.Instance.StepsToCreateBonuses = GameControllerBase.Instance.CurrentTurn;
            MatchLogic.Instance.ActivateStartBonus(null);
        }

        private void MakeBordersForCell(CellView cv)
        {
            GameControllerBase.BordersController.AddTutorialCell(cv);
        }


        /// <summary>
        /// m_imageFade is only set in Init, hence the null check here and in the methods below.
        /// </summary>
        public void ImageFadeEnable()
        {
            if (m_imageFade != null)
                m_imageFade.enabled = true;
        }

        /// <summary>
        /// Removes the bomb bonus highlight, the fade, the clickable holes, the UI click regions
        /// and the tutorial borders. Arrows and non-clickable holes are kept.
        /// </summary>
        public void ClearBombEffect()
        {
            m_bombBonus.DisableTutorFor();
            if (m_imageFade != null)
                m_imageFade.enabled = false;

            ClearClickRegions();
            m_allowClickUIRegions.Clear();
            GameControllerBase.BordersController.ClearBorders(BordersController.CellType.TutorialCell);
        }

        /// <summary>
        /// Only a press-to-continue step can be ended by clicking the fade.
        /// </summary>
        public void OnFadeClick()
        {
            if (m_isClickable)
                FinishTutorialStep();
        }

        /// <summary>
        /// Plays or stops the PlayableDirector. It does nothing when Init found no Animator
        /// component.
        /// </summary>
        public void PlayAnimator(bool play)
        {
            if (m_anuimator != null)
            {
                if (play)
                    m_playableDirector.Play();
                else
                    m_playableDirector.Stop();
            }
        }

        /// <summary>
        /// Highlights the bomb bonus panel element without an arrow and registers its rect as a UI
        /// click region. This lets clicks reach it while the step is not press-to-continue. The
        /// tutorial borders are then rebuilt.
        /// </summary>
        public void CreateBombBonusBorder()
        {
            var regions = new UIClickRegions();
            regions.m_rectTransform = CreateClickRegionForBonusPanelElements(m_bombBonus);
            m_allowClickUIRegions.Add(regions);

            GameControllerBase.BordersController.CreateBorders(BordersController.CellType.TutorialCell);
        }

        /// <summary>
        /// True once every sub-step of the current game step has been shown, or when none is
        /// pending. For example, with three sub-steps it turns true right after the third Upgrade,
        /// before that step is finished.
        /// </summary>
        public bool IsTutorialComplete()
        {
            return m_subStepsCount == m_currentSubStep || m_subStepsCount == -1;
        }
    }
}

/*
 * Shows the current finisher quest: the character portrait, the localized description, the reward
 * decoration icon, the reward counts and one item per finisher level. Each time the window is
 * enabled it reads the current finisher from the controller and then takes one of two paths. If
 * the finisher is complete, a coroutine flies a copy of the magic scroll toward the anchor point
 * and opens the reward window. Otherwise it checks for an available match-3 level and offers,
 * through a message box, to stop the finisher and start a new puzzle. OnDisable undoes the touch
 * lock, the icon and the hidden scroll.
 */
using I2.Loc;
using System.Collections;
using Map;
using UnityEngine;
using UnityEngine.UI;
using Game.Windows.UnityGui;

namespace Quests
{
    public class FinisherWindowUGUI : MonoBehaviour
    {
        [SerializeField, Tooltip("Finisher UI levels items ")] private FinisherLevelItem[] _levels;
        [SerializeField, Tooltip("Finisher charater image")] private Image _characterIcon;
        [SerializeField, Tooltip("Finisher description text")] private Text _finisherDescription;

        //Magic scroll reward
        [Space]
        [Header("Reward magic scroll")]
        [SerializeField, Tooltip("Magic Scroll Object in window")] private GameObject _magicScrollObject;
        [SerializeField, Tooltip("Reward icon root")]private Transform _rewardRoot;

        //Reward count labels
        [Space]
        [Header("Reward count texts")]
        [SerializeField, Tooltip("Reward hummer count")] private Text _prizeHammerCount;
        [SerializeField, Tooltip("Reward coin count")] private Text _prizeCoinsCount;
        [SerializeField, Tooltip("Reward second bonus count")] private Text _prizeBurstStarCount;

        private MapObjectIcon _mapObjectIcon;
        private Game.GameFinisherModel _showFinisherInWindow;

        private void OnEnable()
        {
            // Touch is locked before the null check, so an early return still leaves the lock for
            // OnDisable to release.
            TouchLocker.Lock();

            _showFinisherInWindow = Singleton<Game.GameFinisherController>.Instance.GetCurrentFinisherQuest;

            if (_showFinisherInWindow == null)
                return;

            // The character's string name must match a CitizenName member, or Enum.Parse throws;
            // the same name selects the "Characters/<name>" sprite.
            var character = (CitizenName)System.Enum.Parse(typeof(CitizenName), _showFinisherInWindow.Character.ToString());
            _characterIcon.sprite = Resources.Load<Sprite>(string.Format("Characters/{0}", character));

            _finisherDescription.text = LocalizationManager.GetTermTranslation(_showFinisherInWindow.InfoId);

            
            var mapObject = Map.Map.Instance.MapObjectsController.FindObject(_showFinisherInWindow.Reward.Decoration.Id);
            _mapObjectIcon = MapObjectIcon.CreateIcon2(mapObject, 1, _rewardRoot);
            _mapObjectIcon.transform.localScale = _showFinisherInWindow.Reward.Decoration.Scale * Vector3.one;

            // Hammer and start-bonus counts are prefixed with "x", e.g. 3 becomes "x3"; coins are
            // shown bare.
            _prizeHammerCount.text = string.Format("x{0}", _showFinisherInWindow.Reward.HummerCount);
            _prizeCoinsCount.text = _showFinisherInWindow.Reward.CoinsCount.ToString();
            _prizeBurstStarCount.text = string.Format("x{0}", _showFinisherInWindow.Reward.StartBonusCount);

            InitLevels();


            if (Singleton<Game.GameFinisherController>.Instance.IsCurrentFinisherComplete())
            {
                StartCoroutine(ShowCompletedQuestAnimation());
            }
            else
            {
                CheckNewGameLine();
            }
        }

        /// <summary>
        /// Does nothing if no match-3 level is available; otherwise it waits 0.3 s with windows
        /// locked, then blocks the HUD and shows the message box.
        /// </summary>
        private void CheckNewGameLine()
        {
            var possibleLevel = Singleton<GameQuestsSingleton>.Instance.QuestsManager.FindFirstPossibleMatch3Level();

            if (possibleLevel == null)
                return;

            WindowsLocker.Lock(0.0f);
            Tween.Delay(0.3f, () =>
            {
                WindowsLocker.Unlock();
                Map.Map.Instance.m_HUD.ForceBlockHud = true;

                MessageBox.Show("finisher_message_title",
                    "finisher_message_description",
                    "finisher_message_button",
                    () =>
                    {
                        // On confirm the finisher window is hidden, the finisher is stopped in
                        // favour of a new puzzle, and windows are locked for another 0.3 s.
                        DialogsManager.GetWindowFSMUnityUI("FinisherWindow").Hide(false, true);
                        Singleton<GameQuestsSingleton>.Instance.QuestsManager.StopFinisherAndStartNewPuzzle();
                        Map.Map.Instance.m_HUD.ForceBlockHud = false;

                        WindowsLocker.Lock(0.0f);
                        Tween.Delay(0.3f, () =>
                        {
                            WindowsLocker.Unlock();
                        }).Start();
                    },
                    true,
                    () =>
                    {
                        // On the other callback only the HUD block is lifted, after a 0.3 s delay.
                        Tween.Delay(0.3f, () =>
                        {
                            Map.Map.Instance.m_HUD.ForceBlockHud = false;
                        }).Start();
                    }, true);
            }).Start();
        }

        /// <summary>
        /// Waits 1 s with the HUD and touch locked, then hands a scroll copy to the reward window
        /// and flies it along an arc before showing that window.
        /// </summary>
        private IEnumerator ShowCompletedQuestAnimation()
        {
            Map.Map.Instance.m_HUD.SwitchHUDButtons(false);
            Map.Map.Instance.m_HUD.ForceBlockHud = true;
            TouchLocker.Lock();

            yield return new WaitForSeconds(1f);

            // The copy is parented two levels up so that it stays visible after this window is
            // hidden; the original is deactivated and restored in OnDisable.
            var magicScrollLonelyCopy = Instantiate(_magicScrollObject, gameObject.transform.parent.parent);
            magicScrollLonelyCopy.transform.position = _magicScrollObject.transform.position;
            _magicScrollObject.SetActive(false);

            magicScrollLonelyCopy.transform.localScale = Vector3.one;
            var magicScrollRect = (RectTransform)magicScrollLonelyCopy.transform;
            var targetPosition = magicScrollLonelyCopy.transform.localPosition;
            // The target is the local position at which the copy's anchoredPosition would be zero,
            // i.e. its anchor point.
            targetPosition = new Vector3(targetPosition.x - magicScrollRect.anchoredPosition.x, targetPosition.y - magicScrollRect.anchoredPosition.y);

            DialogsManager.GetWindowFSMUnityUI("FinisherWindow").Hide(false, true);

            var fsm = DialogsManager.GetWindowFSMUnityUI("FinisherRewardWindow");
            var rewardWindow = fsm.GetComponentInChildren<FinisherRewardWindow>(true);
            // This must happen before fsm.Show, because the reward window's OnEnable reads the
            // model and destroys this copy.
            rewardWindow.SetMagicScroll(magicScrollLonelyCopy, _showFinisherInWindow);

            var startPosition = magicScrollLonelyCopy.transform.localPosition;
            var direction = targetPosition - startPosition;
            // Rotating the direction 90 degrees gives the sideways axis along which the arc
            // bulges.
            var directionPerpendicular = new Vector3(direction.y, -direction.x, direction.z);

            Tween.Value(1f, 0f)
                .From(0f)
                .To(1f)
                .OnUpdate(v =>
                {
                    // Eases the progress in and out: v = 0, 0.5 and 1 give 0, 0.5 and 1, with
                    // slower movement near both ends.
                    var range01 = (Mathf.Sin(-Mathf.PI / 2 + v * Mathf.PI) + 1) / 2;
                    // This is 0 at both ends and 1 at v = 0.5, so the copy is offset sideways by a
                    // quarter of the path length at mid-flight.
                    var curvePath = Mathf.Sin(v * Mathf.PI);
                    var linerPosition = new Vector3(Mathf.Lerp(startPosition.x, targetPosition.x, range01),
                        Mathf.Lerp(startPosition.y, targetPosition.y, range01));
                    var currentPosition = directionPerpendicular*0.25f * curvePath;

                    magicScrollLonelyCopy.transform.localPosition = linerPosition + currentPosition;
                })
                .OnComplete(() =>
                {
                    fsm.Show(0.43f);
                })
                .Target(magicScrollLonelyCopy)
                .Start();
            
        }

        private void OnDisable()
        {
            MapObjectIcon.ClearIcon(_mapObjectIcon);
            _mapObjectIcon = null;
            TouchLocker.Unlock();
            Tutorial.Trigger(Tutorial.Signal.QuestsClosed);
            _magicScrollObject.SetActive(true);
        }

        private void InitLevels()
        {
            var quest = Singleton<Game.GameFinisherController>.Instance.GetCurrentFinisherQuest;

            if (quest == null)
            {
                return;
            }
            // The first level counts as unlocked; each later level receives the completion state
            // of the one before it.
            var prevGoalComplete = true;
            for (int i = 0; i < quest.FinisherLevels.Length; i++)
            {
                var levelName = quest.FinisherLevels[i].LevelName;
                var isComplete = Game.State.player.Finisher.IsCompleteLevel(quest.FinisherId, levelName);
                var questLevel = new QuestLevel(levelName, isComplete);

                // _levels must have at least as many entries as the quest has levels, or the
                // indexing throws; level numbers shown are 1-based.
                _levels[i].Init(questLevel, MatchGame.QuestType.Finisher, i + 1, prevGoalComplete);
                prevGoalComplete = isComplete;
            }
        }
    }
}

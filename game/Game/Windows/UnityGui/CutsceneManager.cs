/*
 * Plays dialog cutscenes one message at a time. PlayDialog checks the message list, locks touches,
 * clears old boxes and shows the first message. Each tap on the next button then calls
 * ShowNextDialogBox, which creates a box, hides older boxes, wakes the speaking character and may
 * zoom the map camera. When the messages run out, or the dialog type is flagged as skipped,
 * ResetManager closes the window and removes the listener and the touch lock. ForceStopDialog is
 * the skip path: it moves the camera to the last zoom target, flags the type and resets.
 */
using System.Collections.Generic;
using Game;
using Game.Windows.UnityGui;
using JetBrains.Annotations;
using Map;
using Map.Minions;
using Quests;
using static Tween;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

namespace Game.Windows.UnityGui
{
	public class CutSceneManager : Singleton<CutSceneManager>
	{
        public DialogType CurrentDialogType { get; private set; }
        public bool IsDialogPlaying { get; set; }

        public Image m_Fade;

        [SerializeField] private GameObject m_dialogWindow;
        [SerializeField] private GameObject m_dialoguesContent;
        [SerializeField] private DialogGuy m_leftGuy;
        [SerializeField] private DialogGuy m_rightGuy;

        [SerializeField] private Button m_ShowNextDialogButton;

        /// <summary>
        /// Boxes created in the current dialog, oldest first. ResetManager only empties the list;
        /// the GameObjects are destroyed by ClearPreviousDialogs at the next PlayDialog.
        /// </summary>
        private List<DialogBox> m_AllDialogBoxes = new List<DialogBox>();
        [SerializeField] private float m_dialogBoxUpAnimationTime;
        private IEnumerator<DialogMessage> m_currentDialogEnumerator;
        [SerializeField] private float m_offsetBetweenDialogBoxes;
        /// <summary>
        /// AnimateDialogBox sets this to the wake clip length when a character first appears, and
        /// to 0 otherwise. It keeps its old value when the speaker matches neither character.
        /// </summary>
        private float m_dialogDelayTime;

        [Header("Resources:")]
        [SerializeField] private DialogBox m_dialogBox;
        [SerializeField] private AnimationClip m_dialogGuyWakeAnimationClip;

        /// <summary>
        /// The limit on visible boxes used when a message does not hide previous ones.
        /// </summary>
        [SerializeField] private const int m_MaxDialogsOnScreen = 3;

        [SerializeField, Tooltip("Skip dialog button")]
        private Button _skipButton;

        /// <summary>
        /// Per dialog type, true after the player skipped that dialog. It is created lazily in
        /// PlayDialog or ClearSkipValue.
        /// </summary>
        private Dictionary<DialogType, bool> _skipDialogs;
        private Base _showDialogTween;

        private bool m_AreGuiElementsShifted;

        /// <summary>
        /// The last message in the dialog that has a zoom description, so a skip leaves the camera
        /// where the full dialog would. It zooms only if that message's m_HasSpecialCameraPosition
        /// is set.
        /// </summary>
        private DialogMessage lastPosition;

        private System.Action<CitizensMeetingDescription> OnPreMessageShowCallback;

        public void PlayDialog(DialogType type, DialogDescription dialogDescription, bool showSkip = true,
            System.Action<CitizensMeetingDescription> preMessageCallback = null)
        {
            // A null or empty dialog returns before any state is changed or touches are locked.
            if (dialogDescription.Dialog == null || dialogDescription.Dialog.Count == 0)
            {
                Debug.LogWarning(string.Format("Неправильный диалог."));
                return;
            }

            if (_skipDialogs == null)
            {
                _skipDialogs = new Dictionary<DialogType, bool>();
            }
            
            
            CurrentDialogType = type;
            OnPreMessageShowCallback = preMessageCallback;

            _skipButton.gameObject.SetActive(showSkip);

            // In the final-dialog step of the first-quest tutorial, the content and left character
            // move 100 units right and the fade is turned off. The flag lets ResetManager undo
            // this shift exactly once.
            if (Tutorial.IsTutorialActive(Tutorial.Type.FirstQuestNew) &&
                GameQuestsSingleton.Instance.QuestsManager.CurrentQuest.State == QuestState.FinalDialog)
            {
                m_dialoguesContent.transform.localPosition += new Vector3(100f, 0f);
                m_leftGuy.transform.localPosition += new Vector3(100f, 0f);
                m_Fade.enabled = false;
                m_AreGuiElementsShifted = true;
            }

            // Touches stay locked until ResetManager unlocks them.
            TouchLocker.Lock(0);
            ClearPreviousDialogs();

            lastPosition = null;
            // The loop keeps overwriting lastPosition, so the last message with a zoom description
            // wins.
            for (var index = 0; index < dialogDescription.Dialog.Count; index++)
            {
                if (dialogDescription.Dialog[index].m_ZoomDescription != null)
                {
                    lastPosition = dialogDescription.Dialog[index];
                }
            }

            m_currentDialogEnumerator = dialogDescription.Dialog.GetEnumerator();
            m_dialogWindow.SetActive(true);

            // The first message is shown here without a tap. The listener is added beforehand.
            TweenUUI.ImageOpacity(m_Fade, m_dialogGuyWakeAnimationClip.length, 0f).From(0).To(1)
                .RealTime.Start();
            // The listener is added on every PlayDialog and removed in ResetManager, which keeps
            // one subscription per dialog.
            m_ShowNextDialogButton.onClick.AddListener(ShowNextDialogBox);
            ShowNextDialogBox();
        }

        private void ShowNextDialogBox()
        {
            if (m_currentDialogEnumerator == null)
            {
                Debug.LogWarning("Диалог не найден в менеджере.");
                return;
            }

            // When MoveNext returns false, no message is left, so the window fades out and resets.
            IsDialogPlaying = m_currentDialogEnumerator.MoveNext();
            if (IsDialogPlaying == false)
            {
                TweenUUI.ImageOpacity(m_Fade, m_dialogGuyWakeAnimationClip.length, 0f).From(1).To(0)
                    .RealTime.Start();
                ResetManager();
            }
            else if (_skipDialogs.ContainsKey(CurrentDialogType) && _skipDialogs[CurrentDialogType])
            {
                // Consumes a skip flag set by ForceStopDialog. A dialog type that was skipped
                // therefore ends on its first message the next time it plays, unless
                // ClearSkipValue ran in between.
                if (lastPosition != null)
                {
                    CameraZoom(lastPosition, 0);
                }

                _skipDialogs[CurrentDialogType] = false;
                TweenUUI.ImageOpacity(m_Fade, m_dialogGuyWakeAnimationClip.length, 0f).From(1).To(0)
                    .RealTime.Start();
                ResetManager();
            }
            else
            {
                var dialogMessage = m_currentDialogEnumerator.Current;
                // The meeting callback runs before the box for this message is created.
                if (dialogMessage.HasMeeting && OnPreMessageShowCallback != null)
                {
                    OnPreMessageShowCallback(dialogMessage.m_MeetingDescription);
                }


                var currentDialogMessage = Instantiate(m_dialogBox, m_dialoguesContent.transform, false);

                m_AllDialogBoxes.Add(currentDialogMessage);

                if (dialogMessage.m_HidePreviousMessages)
                {
                    // Hides up to the limit of boxes before the new one. Example: with 5 boxes,
                    // the new one is at index 4, and i from 1 to 3 hides indices 3, 2 and 1.
                    for (var i = 1; m_AllDialogBoxes.Count - i - 1 >= 0 && i <= m_MaxDialogsOnScreen; i++)
                    {
                        var oldDialog = m_AllDialogBoxes[m_AllDialogBoxes.Count - i - 1];
                        oldDialog.Hide();
                    }
                }
                else
                {
                    //если диалоговых окон на экране больше чем лимит, то скрыть первое из оставшихся диалоговых окон
                    if (m_AllDialogBoxes.Count > m_MaxDialogsOnScreen)
                    {
                        // Example: with 4 boxes and a limit of 3, index 0 is hidden. Each later
                        // box hides one more, so at most 3 stay visible.
                        var oldDialog = m_AllDialogBoxes[m_AllDialogBoxes.Count - m_MaxDialogsOnScreen - 1];
                        oldDialog.Hide();
                    }
                }

                // The grow tween is created here but not started; AnimateDialogBox starts it after
                // the wake delay. Its target is the content's minimum height plus the spacing
                // offset.
                var dialogBoxUpAnimation =
                    TweenUUI.LayoutElement(currentDialogMessage.RootLayoutElement, m_dialogBoxUpAnimationTime, 0f)
                        .To(currentDialogMessage.ContentLayoutElement.minHeight + m_offsetBetweenDialogBoxes);

                if (dialogMessage.isTerm)
                {
                    currentDialogMessage.Text = I2.Loc.LocalizationManager.GetTermTranslation(dialogMessage.message);
                }
                else
                {
                    currentDialogMessage.Text = dialogMessage.message;
                }

                // Hide Dialogbox before animation
                currentDialogMessage.gameObject.SetActive(false);

                // Both checks run on every message. Both characters start with the first speaker,
                // and the left one is woken. While the right one stays inactive, it is
                // re-initialized each time, so it ends up with the first speaker who differs from
                // the left one.
                if (!m_leftGuy.gameObject.activeSelf)
                {
                    m_leftGuy.Initialize(dialogMessage.character);
                }
                if (!m_rightGuy.gameObject.activeSelf)
                {
                    m_rightGuy.Initialize(dialogMessage.character);
                }

                // The next button stays disabled for the longer of the box animation and the zoom.
                // Example: a wake of 0.5 plus a grow of 0.3 gives 0.8, and a zoom of 1.0 raises
                // this to 1.0.
                var fullAnimationDuration = AnimateDialogBox(currentDialogMessage, dialogMessage, dialogBoxUpAnimation);
                fullAnimationDuration = CameraZoom(dialogMessage, fullAnimationDuration);

                TweenUUI.Delay(fullAnimationDuration, null).OnStart(() =>
                {
                    m_ShowNextDialogButton.enabled = false;
                }).OnComplete(() =>
                {
                    m_ShowNextDialogButton.enabled = true;
                }).Start();
            }
        }

        /// <summary>
        /// Converts the message's cell to a world position and zooms the map there. It returns the
        /// larger of the given duration and the zoom duration. With no special position, it returns
        /// the input unchanged. The skip paths pass 0 only to move the camera.
        /// </summary>
        private float CameraZoom(DialogMessage dialogMessage, float fullAnimationDuration)
        {
            if (dialogMessage.m_HasSpecialCameraPosition)
            {
                var map = Map.Map.Instance;
                var d = dialogMessage.m_ZoomDescription;
                var worldPosition = map.Cell2WorldPosition(d.m_PositionX, d.m_PositionY);
                map.mapPanZoom.ZoomTo(d.m_Zoom,
                    new Vector2(worldPosition.x, worldPosition.y), d.m_Duration);
                if (fullAnimationDuration < dialogMessage.m_ZoomDescription.m_Duration)
                {
                    fullAnimationDuration = dialogMessage.m_ZoomDescription.m_Duration;
                }
            }

            return fullAnimationDuration;
        }


        /// <summary>
        /// Matches the speaker against the left character, then the right. If neither matches, the
        /// box stays inactive, but a duration is still returned using the previous
        /// m_dialogDelayTime.
        /// </summary>
        private float AnimateDialogBox(DialogBox dialogBox, DialogMessage dialogMessage, Base dialogBoxUpAnimation)
        {
            DialogGuy targetDialogGuy = null;
            string animatorTrigger = string.Empty;

            if (m_leftGuy.CitizenName == dialogMessage.character)
            {
                targetDialogGuy = m_leftGuy;
                animatorTrigger = "LeftCharAppear";
                dialogBox.m_Side = DialogBox.DialogSide.Left;
            }
            else if (dialogMessage.character == m_rightGuy.CitizenName)
            {
                targetDialogGuy = m_rightGuy;
                animatorTrigger = "RightCharAppear";
                dialogBox.m_Side = DialogBox.DialogSide.Right;
            }

            if (targetDialogGuy != null)
            {
                if (!targetDialogGuy.gameObject.activeSelf)
                {
                    targetDialogGuy.gameObject.SetActive(true);
                    targetDialogGuy.Animator.SetTrigger("Wake");
                    // We should wait while guy will wake up
                    m_dialogDelayTime = m_dialogGuyWakeAnimationClip.length;
                }
                else
                {
                    m_dialogDelayTime = 0;
                }

                // Stored so ForceStopDialog can stop a box that is still waiting to appear.
                _showDialogTween = TweenUUI.Delay(m_dialogDelayTime, () =>
                {
                    // A Unity object destroyed during the delay compares equal to null, so the
                    // callback stops here.
                    if (dialogBox == null || dialogBox.gameObject == null)
                    {
                        return;
                    }

                    dialogBox.gameObject.SetActive(true);

                    SoundManager.PlaySFX("text");

                    // While the box grows, if the text's real height exceeds the content's minimum
                    // height, the tween is replaced by one that grows to that height plus the
                    // offset.
                    dialogBoxUpAnimation.OnUpdate(() =>
                    {
                        if (dialogBox.ContentRectTransform != null)
                        {
                            if (dialogBox.ContentRectTransform.rect.height > dialogBox.ContentLayoutElement.minHeight)
                            {
                                dialogBoxUpAnimation.Stop();
                                TweenUUI.LayoutElement(dialogBox.RootLayoutElement, m_dialogBoxUpAnimationTime, 0f)
                                    .To(dialogBox.ContentRectTransform.rect.height + m_offsetBetweenDialogBoxes).Start();
                            }
                        }
                    }).Start();

                    dialogBox.Animator.SetTrigger(animatorTrigger);
                }).Start();
            }

            return (m_dialogDelayTime + m_dialogBoxUpAnimationTime);
        }

        /// <summary>
        /// Shared end point for a finished dialog, a skip and ForceStopDialog. It leaves the box
        /// objects in place for ClearPreviousDialogs.
        /// </summary>
        public void ResetManager()
        {
            IsDialogPlaying = false;
            m_currentDialogEnumerator = null;

            m_AllDialogBoxes.Clear();

            m_leftGuy.ResetState();
            m_leftGuy.gameObject.SetActive(false);

            m_rightGuy.ResetState();
            m_rightGuy.gameObject.SetActive(false);

            m_dialogWindow.SetActive(false);

            m_ShowNextDialogButton.onClick.RemoveListener(ShowNextDialogBox);

            if (m_AreGuiElementsShifted)
            {
                m_dialoguesContent.transform.localPosition -= new Vector3(100f, 0f);
                m_leftGuy.transform.localPosition -= new Vector3(100f, 0f);
                m_Fade.enabled = true;
                m_AreGuiElementsShifted = false;
            }

            TouchLocker.Unlock();
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame, so destroying children while looping over
        /// the transform does not change the loop.
        /// </summary>
        private void ClearPreviousDialogs()
        {
            foreach (Transform child in m_dialoguesContent.transform)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary> Call this method from button! </summary>
        [UsedImplicitly]
        public void ForceStopDialog()
        {
            // Reads _skipDialogs directly, so PlayDialog or ClearSkipValue must have created it
            // before the skip button is pressed.
            if (_showDialogTween != null)
            {
                _showDialogTween.Stop();
            }

            if (lastPosition != null)
            {
                CameraZoom(lastPosition, 0);
            }

            // The flag stays set after the reset, so the next dialog of this type ends on its
            // first message.
            _skipDialogs[CurrentDialogType] = true;
            TweenUUI.ImageOpacity(m_Fade, m_dialogGuyWakeAnimationClip.length, 0f).From(1).To(0)
                .RealTime.Start();
            ResetManager();
        }

        public void ClearSkipValue(DialogType type)
        {
            // Resets the skip flag so the next dialog of this type plays in full.
            if (_skipDialogs == null)
            {
                _skipDialogs = new Dictionary<DialogType, bool>();
            }

            _skipDialogs[type] = false;
        }
    }
}

/*
 * Runs the prestige step of the tutorial chain as a coroutine. It waits for the cloud transition
 * to stop, silences character desires, talk bubbles and darkness touches, and disables the
 * leaderboards button. Depending on DarknessPartTouch.CanActivate, it either walks the player
 * through the leaderboards window with Councillor messages, arrows and window locks, or just
 * reveals the prestige progress bar and rank and switches the HUD back on. Complete undoes the
 * talk and darkness flags and starts the FourthQuest tutorial, so this class sits between
 * Restoration, which starts it, and that next tutorial.
 */
using Map;
using Map.Minions;
using UnityEngine;
using System.Collections;
using System;
using Game.Windows.UnityGui;
using TMPro;
using static Tween;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Game;
using Quests;
using Map.Prizes;



namespace Tutorials
{
    public class Prestige : Base
    {
        #region Constructors (1) 

        public Prestige()
        {
        }

        #endregion Constructors 

        #region Properties (1) 

        protected override int TutorialAnalyticsId
        {
            get { return 7; }
        }

        #endregion Properties 

        #region Methods (2) 

        protected override IEnumerator Run()
        {
            // Polling once per frame until the clouds stop keeps every later HUD change and
            // message from starting under the transition.
            var clouds = Main.Instance.synchronizer.cloudsTransition;
            while (clouds.AreMoving)
                yield return null;

            // Looks the prize up by its identifier. The as cast yields null if the match is not a
            // Map.Prizes.Prestige, and the result is only used inside the first branch.
            var prestige =
                map.prizes.prizes.Find(
                    p => p.identifier == "prestige") as Map.Prizes.Prestige;

            map.m_HUD.m_LeaderboardsButton.AttachedButton.enabled = false;

            // These three switches quiet ambient prompts for the tutorial's length. Complete turns
            // talks and darkness touches back on, while desires are unmuted inside Run on each
            // branch.
            GameQuestsSingleton.Instance.CharacterDesiresManager.MuteDesires();
            CharacterPhrasesManager.Instance.DontShowTalks = true;
            DarknessPartTouch.CanActivate = false;
            if (DarknessPartTouch.CanActivate)
            {
                prestige.SetupAutocollect(6f);
                prestige.m_IsTutorial = true;
                prestige.ShowArrow();

                // HUD buttons fade out before the prestige progress bar and rank are shown. The
                // left name background is hidden and the right one's lower-left offset is zeroed.
                yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
                map.m_HUD.m_PrestigeProgress.m_ProgressBar.transform.parent.gameObject.SetActive(true);
                map.m_HUD.m_PrestigeProgress.m_Rank.transform.parent.gameObject.SetActive(true);
                map.m_HUD.m_PrestigeProgress.m_VillageNameBackgroundLeft.gameObject.SetActive(false);
                map.m_HUD.m_PrestigeProgress.m_VillageNameBackgroundRight.rectTransform.offsetMin = Vector2.zero;

                yield return new WaitForSeconds(1.5f);

                var CoinsButton = map.m_HUD.m_CoinsButton.transform.parent.gameObject;
                StartCoroutine(HideHudElement(CoinsButton.GetComponent<RectTransform>(), TutorialArrow.Side.Left, () =>
                {
                    map.m_HUD.m_DustButton.AttachedButton.enabled = false;
                    map.m_HUD.m_DustPlusButton.AttachedButton.enabled = false;
                }));
                var attachedButtonRT = map.m_HUD.m_LeaderboardsButton.AttachedButton.GetComponent<RectTransform>();
                yield return RevealNewHudElement(attachedButtonRT, TutorialArrow.Side.Top, () =>
                {
                    map.m_HUD.m_LeaderboardsButton.AttachedButton.enabled = false;
                });

                tutorial.message.Show(CitizenName.Councillor, "tutorial_prestige_1", 0.75f, -650);
                // The leaderboards walk-through needs a network connection. Offline, the player
                // taps past the first message, the leaderboard button hides again, and the HUD is
                // restored.
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    tutorial.arrow.Highlight(map.m_HUD.m_LeaderboardsButton.AttachedButton.image, TutorialArrow.Side.Right,
                        50, 0, 1f);
                    map.m_HUD.m_LeaderboardsButton.AttachedButton.enabled = true;
                    yield return StartCoroutine(WaitForSignal(Tutorial.Signal.LeaderboardsWindowOpened));

                    // WindowsLocker brackets the steps where windows must not react: while the
                    // leaderboard HUD button hides and while the prestige tab scrolls.
                    WindowsLocker.Lock();
                    WindowAnimationController leaderboardsWindow = DialogsManager.GetWindowFSMUnityUI("LeaderboardWindow");
                    LeaderboardPrestigeTab prestigeTab = leaderboardsWindow.GetComponentInChildren<LeaderboardPrestigeTab>();
                    // Closing the window stays blocked until the player has tapped through the
                    // third message. It is re-enabled just before the wait for
                    // LeaderboardsWindowClosed.
                    prestigeTab.m_ExitWindowButton.AttachedButton.enabled = false;

                    tutorial.arrow.Hide();
                    yield return HideHudElement(attachedButtonRT, TutorialArrow.Side.Top);
                    yield return new WaitForSeconds(0.5f);
                    tutorial.message.Show(CitizenName.Councillor, "tutorial_prestige_2", 0.8f, -550);
                    WindowsLocker.Unlock();

                    yield return StartCoroutine(WaitForTap(tutorial.message.m_MessageAppearTime));
                    tutorial.message.Hide();
                    WindowsLocker.Lock();
                    yield return new WaitForSeconds(0.5f);

                    yield return StartCoroutine(prestigeTab.ScrollContentToPosition(null));
                    WindowsLocker.Unlock();

                    tutorial.message.Show(CitizenName.Councillor, "tutorial_prestige_3", 0.8f, -650);
                    yield return StartCoroutine(WaitForTap(tutorial.message.m_MessageAppearTime));

                    prestigeTab.m_ExitWindowButton.AttachedButton.enabled = true;

                    tutorial.message.Hide();
                    map.m_HUD.ForceBlockHud = false;
                    GameQuestsSingleton.Instance.CharacterDesiresManager.UnmuteDesires();
                    yield return WaitForSignal(Tutorial.Signal.LeaderboardsWindowClosed);
                }
                else
                {
                    yield return StartCoroutine(WaitForTap());
                    tutorial.message.Hide();
                    yield return HideHudElement(attachedButtonRT, TutorialArrow.Side.Top);
                    map.m_HUD.ForceBlockHud = false;
                    GameQuestsSingleton.Instance.CharacterDesiresManager.UnmuteDesires();
                    yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
                }
            }
            else
            {
                // Gives the same reveal as the tutorial branch but without messages: the HUD goes
                // off, leaderboards is re-enabled, and the prestige bar and rank are shown. Then
                // the HUD block set by Restoration is released and all buttons fade back in.
                yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
                map.m_HUD.m_LeaderboardsButton.AttachedButton.enabled = true;
                map.m_HUD.m_PrestigeProgress.m_ProgressBar.transform.parent.gameObject.SetActive(true);
                map.m_HUD.m_PrestigeProgress.m_Rank.transform.parent.gameObject.SetActive(true);
                map.m_HUD.m_PrestigeProgress.m_VillageNameBackgroundLeft.gameObject.SetActive(false);
                map.m_HUD.m_PrestigeProgress.m_VillageNameBackgroundRight.rectTransform.offsetMin = Vector2.zero;
                map.m_HUD.ForceBlockHud = false;
                GameQuestsSingleton.Instance.CharacterDesiresManager.UnmuteDesires();
                yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(true));
            }
        }

        protected override void Complete()
        {
            // Restores the talk and darkness flags that Run cleared, then chains to the next
            // tutorial.
            CharacterPhrasesManager.Instance.DontShowTalks = false;
            DarknessPartTouch.CanActivate = true;

            Tutorial.StartTutorial(Tutorial.Type.FourthQuest);
        }

        #endregion Methods 
    }
}

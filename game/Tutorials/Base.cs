/*
 * Runs one tutorial step as a chain of coroutines. StartTutorial caches the map, releases touches,
 * runs the subclass's Run, then calls tutorial.Complete and the virtual Complete hook. Subclasses
 * build Run from the wait helpers here: real-time delays, touch-unlock waits, taps recorded by
 * Tap, and signals written into the public signal field. ZoomToBuilding saves the camera zoom and
 * position, and RevertZoom restores them. A static registry holds keyed show and hide HUD
 * coroutines; each runs at most once on the map singleton, and the entry is dropped once both are
 * used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using Game;
using Map;
using Map.Prizes;
using Quests;

namespace Tutorials
{
    public class Base : MonoBehaviour
    {
        public Tutorial.Type type;
        /// <summary>
        /// Shared tutorial controller. This step drives its arrow, message panel and
        /// press-to-continue text, and calls its Complete when the step ends.
        /// </summary>
        public Tutorial tutorial;

        /// <summary>
        /// Written from outside this class. WaitForSignal and WaitForAnySignal reset it to None and
        /// then poll it each frame, so a signal set before a wait starts is discarded.
        /// </summary>
        [HideInInspector]
        public Tutorial.Signal signal;

        protected Map.Map map;
        /// <summary>
        /// Set by Tap and consumed by WaitForTap.
        /// </summary>
        bool tap;
        /// <summary>
        /// Zoom and position captured by ZoomToBuilding for RevertZoom; they only hold meaningful
        /// values after a ZoomToBuilding call.
        /// </summary>
        float savedZoom;
        Vector2 savedPosition;
        /// <summary>
        /// Kept so that a new WaitForTap can stop a fade that is still running before it starts its
        /// own.
        /// </summary>
        Tween.Base m_PressToContinueTween;


        /// <summary>
        /// Pending show and hide coroutines for one key; either one may be null.
        /// </summary>
        public class TutorialHuds
        {
            public IEnumerator Show;
            public IEnumerator Hide;
        }
        /// <summary>
        /// Static, so it is shared by every tutorial instance and outlives them; keys are strings
        /// chosen by the callers.
        /// </summary>
        static Dictionary<string, TutorialHuds> _tHuds = new Dictionary<string, TutorialHuds>();
        /// <summary>
        /// A duplicate key is rejected with a logged error, and the existing entry is left
        /// untouched.
        /// </summary>
        public static void AddCombineHud(string Key, IEnumerator show, IEnumerator hide)
        {
            if (_tHuds.ContainsKey(Key))
            {
                Debug.LogError(string.Format("{0} already exists", Key));
                return;
            }
            _tHuds.Add(Key, new TutorialHuds { Show = show, Hide = hide });
        }
        /// <summary>
        /// Overwrites only Show on an existing entry and keeps its Hide; a new entry gets a null
        /// Hide.
        /// </summary>
        public static void AddCombineHudShow(string Key, IEnumerator show)
        {
            if (_tHuds.ContainsKey(Key))
            {
                _tHuds[Key].Show = show;
                return;
            }
            _tHuds.Add(Key, new TutorialHuds { Show = show });
        }
        /// <summary>
        /// Mirror of AddCombineHudShow: replaces only Hide, or creates an entry with a null Show.
        /// </summary>
        public static void AddCombineHudHide(string Key, IEnumerator Hide)
        {
            if (_tHuds.ContainsKey(Key))
            {
                _tHuds[Key].Hide = Hide;
                return;
            }
            _tHuds.Add(Key, new TutorialHuds { Hide = Hide });
        }

        /// <summary>
        /// The coroutine is started on the Map singleton, so StopAllCoroutines on a tutorial does
        /// not cut it short. Show is nulled afterwards because an enumerator can only be run once.
        /// </summary>
        public static System.Collections.IEnumerator ShowCombineHUD(string Key)
        {
            if (!_tHuds.ContainsKey(Key))
                yield break;
            if (_tHuds[Key].Show == null)
                yield break;

            yield return Singleton<Map.Map>.Instance.StartCoroutine(_tHuds[Key].Show);
            _tHuds[Key].Show = null;
            if (_tHuds[Key].Hide == null && _tHuds[Key].Show == null)
                _tHuds.Remove(Key);
        }

        public static System.Collections.IEnumerator HideCombineHUD(string Key)
        {
            if (!_tHuds.ContainsKey(Key))
                yield break;
            if (_tHuds[Key].Hide == null)
                yield break;

            // Hide is cleared before it runs, so a second call for the same key during the
            // animation exits at once instead of restarting the same enumerator.
            var action = _tHuds[Key].Hide;
            _tHuds[Key].Hide = null;
            yield return Singleton<Map.Map>.Instance.StartCoroutine(action);
            // The entry may already be gone if ShowCombineHUD removed it while this hide was
            // running, so ContainsKey is checked again here.
            if (_tHuds.ContainsKey(Key) && _tHuds[Key].Hide == null && _tHuds[Key].Show == null)
                _tHuds.Remove(Key);
        }

        public static System.Collections.IEnumerator HideAllCombineHUD()
        {
            // Keys are snapshotted because HideCombineHUD removes entries, and removing from the
            // dictionary while enumerating it would throw; keys are handled one after another,
            // each waiting for the previous one.
            var keys = _tHuds.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
                yield return HideCombineHUD(keys[i]);
        }

        public static System.Collections.IEnumerator ShowAllCombineHUD()
        {
            var keys = _tHuds.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
                yield return ShowCombineHUD(keys[i]);
        }

        protected virtual int TutorialAnalyticsId { get { return (int)Tutorial.currentTutorialType; } }
        /// <summary>
        /// Two-digit zero-padded form: an id of 5 becomes "05", and 12 stays "12".
        /// </summary>
        protected virtual string TutorialAnalyticsIdAsString { get { return TutorialAnalyticsId.ToString("D2"); } }

        /// <summary>
        /// Aborts the step without waiting for Run. Only coroutines started on this component stop;
        /// those started on the map keep going. It needs map, which StartTutorial sets.
        /// </summary>
        public virtual void ForceStopTutorial()
        {
            StopAllCoroutines();
            map.mapPanZoom.pinchEnabled = true;
            map.mapPanZoom.panEnabled = true;
            tutorial.arrow.Hide();
            tutorial.pressToContinue.gameObject.SetActive(false);
            tutorial.Complete();
            TouchLocker.Unlock3DTouches();
            Complete();
        }

        public virtual IEnumerator StartTutorial()
        {
            map = Singleton<Game.Main>.Instance.map;
            map.mapPanZoom.ReleaseTouches();

            // The completion calls below only run if Run finishes; if the coroutine is stopped,
            // ForceStopTutorial performs them instead.
            yield return StartCoroutine(Run());
            tutorial.Complete();

            Complete();
        }

        protected virtual IEnumerator Run()
        {
            yield return null;
        }

        protected virtual void Complete()
        {

        }

        /// <summary>
        /// Uses realtimeSinceStartup, so Time.timeScale does not affect it; with timeScale 0 it
        /// still ends, unlike Unity's WaitForSeconds, which is used elsewhere.
        /// </summary>
        protected IEnumerator WaitForSeconds(float seconds)
        {
            var t = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < t + seconds)
            {
                yield return null;
            }
        }

        protected IEnumerator WaitForUnlock()
        {
            // Waits until touches are unlocked and the game state reports it is synchronized.
            while (TouchLocker.Locked() || !State.current.Synchronized)
                yield return null;
        }

        public void Tap()
        {
            tap = true;
        }

        /// <summary>
        /// Fades the prompt in from alpha 0 over the message appear time. The optional delay uses
        /// scaled WaitForSeconds. After a tap, the prompt fades out in half that time in real time,
        /// and its parent is then disabled.
        /// </summary>
        protected IEnumerator WaitForTap(float delay = 0)
        {
            if (m_PressToContinueTween != null)
                m_PressToContinueTween.Stop();
            tutorial.pressToContinue.color = new Color(tutorial.pressToContinue.color.r, tutorial.pressToContinue.color.g, tutorial.pressToContinue.color.b, 0);
            tutorial.pressToContinue.transform.parent.gameObject.SetActive(true);
            m_PressToContinueTween = TweenUUI.TextOpacity(tutorial.pressToContinue, tutorial.message.m_MessageAppearTime).From(0).To(1).Start ();
            if(delay > 0)
                yield return new WaitForSeconds(delay);
            
            // Reset after the delay, so taps made during the fade-in or the delay do not count.
            tap = false;
            while (!tap)
                yield return null;
            tap = false;
            m_PressToContinueTween = TweenUUI.TextOpacity(tutorial.pressToContinue, tutorial.message.m_MessageAppearTime / 2)
				.From(1)
				.To(0)				
				.OnComplete(() =>
					{
						tutorial.pressToContinue.transform.parent.gameObject.SetActive(false);

					}).RealTime.Start();

        }

        /// <summary>
        /// The parameter hides the field. The field is reset, then polled until it equals the
        /// requested value; any other signal is ignored.
        /// </summary>
        protected IEnumerator WaitForSignal(Tutorial.Signal signal)
        {
            this.signal = Tutorial.Signal.None;
            while (this.signal != signal)
                yield return null;
        }

        protected IEnumerator WaitForAnySignal()
        {
            signal = Tutorial.Signal.None;
            while (signal == Tutorial.Signal.None)
                yield return null;
        }

        protected void ZoomToBuilding(MapObject mapObject, float zoom = 0.2f, float deltaX = 0, float deltaY = -1)
        {
            savedZoom = this.map.mapPanZoom.GetPinch();
            savedPosition = this.map.mapPanZoom.GetPosition();
            // zoom is a 0..1 fraction between pinchMin and pinchMax; with pinchMin 1, pinchMax 6
            // and zoom 0.2, the pinch is 2. The target is the object's position relative to the
            // map plus the offset, which by default is one unit down.
            map.mapPanZoom.ZoomTo(Mathf.Lerp(map.mapPanZoom.pinchMin, map.mapPanZoom.pinchMax, zoom), mapObject.transform.localPosition - map.transform.localPosition + new Vector3(deltaX, deltaY));
            // Pan and pinch stay off until RevertZoom turns them back on.
            map.mapPanZoom.panEnabled = map.mapPanZoom.pinchEnabled = false;
            map.mapPanZoom.ReleaseTouches();
        }

        protected void RevertZoom(bool notRevert = false)
        {
            // With notRevert set, the current view is kept and only input is restored. Otherwise
            // input returns only after the zoom-back tween completes, so the user cannot interrupt
            // it.
            if (notRevert)
                map.mapPanZoom.panEnabled = map.mapPanZoom.pinchEnabled = true;
            else
                map.mapPanZoom.ZoomTo(savedZoom, savedPosition).OnComplete(() =>
                    {
                        map.mapPanZoom.panEnabled = map.mapPanZoom.pinchEnabled = true;
                    });
        }

        protected virtual void OnMatchGameStartHandler()
        {
        }

        protected virtual void OnMatchGameWinHandler()
        {
        }

        protected void SendPassedStepToAnalytics(int stepNumber)
        {
            SendPassedStepToAnalyticsInternal(stepNumber.ToString());
        }

        protected void SendPassedStepToAnalytics(string ID, int stepNumber)
        {
            SendPassedStepToAnalyticsInternal(stepNumber.ToString(), ID);
        }

        void SendPassedStepToAnalyticsInternal(string stepNumber, string id = "")
        {
            // Both null and empty ids fall back to this tutorial's padded analytics id.
            if (String.IsNullOrEmpty(id))
                id = TutorialAnalyticsIdAsString;
            
            Analytics.SendTutorialAnalytic(id, stepNumber);
        }

        public static System.Collections.IEnumerator RevealNewHudElement
            (RectTransform hudElement, 
                TutorialArrow.Side sideToRevealFrom, 
                System.Action onStartAction = null, 
                System.Action onFinishAction = null, 
                bool despiteHud = false)
        {
            // Started on the Map singleton, so the reveal continues even if this tutorial's
            // coroutines are stopped.
            yield return Singleton<Map.Map>.Instance.StartCoroutine
            (Singleton<Map.Map>.Instance.m_HUD.SmoothlyRevealHudElement
            (hudElement.gameObject,
                sideToRevealFrom,
                onStartAction,
                onFinishAction,
                despiteHud));
        }

        public static System.Collections.IEnumerator HideHudElement(RectTransform hudElement,
                                                                    TutorialArrow.Side sideToHideTo,
                                                                    System.Action onStartAction = null,
                                                                    System.Action onFinishAction = null)
        {
            yield return Singleton<Map.Map>.Instance.StartCoroutine(Singleton<Map.Map>.Instance.m_HUD.
                                                                    SmoothlyHideHudElement(hudElement.gameObject,
                                                                        sideToHideTo,
                                                                        onStartAction,
                                                                        onFinishAction));
        }

        protected virtual void WaitAndContinueHelperArrow(string window)
        {
            Image questsButtonImage = map.m_HUD.m_QuestsButton.AttachedButton.GetComponent<Image>();
            // After 0.45 s the quests button is highlighted from the left with a -20 offset,
            // unless the HUD is force-blocked at that moment.
            Tween.Delay(0.45f, () =>
                {
                    if (!map.m_HUD.ForceBlockHud)
                        tutorial.arrow.Highlight(questsButtonImage, TutorialArrow.Side.Left, -20, 0, 1);
                }).Start();
        }

        protected virtual void PauseHelperArrow(string window)
        {
            tutorial.arrow.Pause();
        }
    }
}

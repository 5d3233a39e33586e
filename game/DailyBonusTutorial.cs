/*
 * Runs the daily-bonus tutorial as a coroutine. It first puts the daily controller into tutorial
 * mode, and the rest happens only when no reward can be taken yet. In that case it waits for scene
 * transitions, open windows and HUD motion to settle, then hides the HUD buttons. It plays a
 * one-line councillor dialog with a camera zoom, opens the daily window and waits for the
 * completion signal. Finally it shows a closing message until the player taps.
 */
using System.Collections;
using Map.MapObjectHUD;

public class DailyBonusTutorial: Tutorials.Base
{
    protected override int TutorialAnalyticsId { get { return 100; } }

    protected override IEnumerator Run()
    {
        DailyController.Instance.Init(isTutorial: true);

        // The reward check reads the controller as initialised just above. When a reward can be
        // taken, Run ends at once and shows nothing.
        if (!DailyController.Instance.CanToTakeReward())
            yield return StartCoroutine(ShowDailyWindow());
    }

    IEnumerator ShowDailyWindow()
    {
        var cloudsTransition = Game.Main.Instance.synchronizer.cloudsTransition;
        var caseTransition = Game.Main.Instance.synchronizer.caseTransition;

        // Two polling stages, checked every frame. First the clouds and case transitions must
        // finish and the map must be active. Then no dialog window may be open and the HUD must
        // have stopped moving.
        while (cloudsTransition.AreMoving || caseTransition.IsRunning || !map.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        while (DialogsManager.IsAnyWindowActive() || map.m_HUD.IsHudMoving)
        {
            yield return null;
        }

        yield return StartCoroutine(map.m_HUD.SmoothSwitchAllHUDButtons(false));
        Quests.DialogDescription dialogDescr = new Quests.DialogDescription();


        // The camera zoom settings are attached to the single dialog line below and are passed on
        // to the cut-scene manager with it.
        Map.MapPanZoom.MapPanZoomDescription zoomDescr = new Map.MapPanZoom.MapPanZoomDescription();
        zoomDescr.m_Duration = 2;
        zoomDescr.m_PositionX = 35;
        zoomDescr.m_PositionY = 60;
        zoomDescr.m_Zoom = 3;

        dialogDescr.Dialog = new System.Collections.Generic.List<Quests.DialogMessage>()
        {
            new Quests.DialogMessage(Quests.CitizenName.Councillor, "Tutorial/tutorial_step_110.30", Quests.DialogMessage.MessageEmotion.Narrative, true, zoomDescr, true)
        };

        Game.Windows.UnityGui.CutSceneManager cutSceneManager = Singleton<Game.Windows.UnityGui.CutSceneManager>.Instance;
        cutSceneManager.PlayDialog(Game.Windows.UnityGui.DialogType.Tutorial, dialogDescr);

        // WaitForDialogEnd polls IsDialogPlaying every 0.1 s, so the daily window opens only after
        // the dialog has ended.
        yield return map.StartCoroutine(WaitForDialogEnd());

        DailyController.Instance.ShowWindow();
        yield return StartCoroutine(WaitForSignal(Tutorial.Signal.DailyCompleted));
        tutorial.message.Show(Quests.CitizenName.Councillor, "Tutorial/tutorial_step_110.40", 0.75f, -450f, true, string.Empty);

        yield return StartCoroutine(WaitForTap(tutorial.message.m_MessageAppearTime));
        tutorial.message.Hide();
    }

    IEnumerator WaitForDialogEnd()
    {
        Game.Windows.UnityGui.CutSceneManager cutSceneManager = Singleton<Game.Windows.UnityGui.CutSceneManager>.Instance;
        while (cutSceneManager.IsDialogPlaying)
            yield return new UnityEngine.WaitForSeconds(0.1f);

    }

    protected override void Complete()
    {

    }
}

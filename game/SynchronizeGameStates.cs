/*
 * Runs the player's choice between the local game state and the one stored for a social account.
 * OpenSelectStateWindow waits in a HUD coroutine until the screen is free, then hides the HUD
 * buttons and shows ReplaceProfileWindow. Keeping the current state saves it and reports
 * achievements. Taking the social state goes through a confirm window, loads the server state,
 * resets quests, desires and the friend cache, and starts a full synchronization. SetUserName
 * copies the account's name onto the player.
 */
using System;
using System.Collections;
using Game;
using Game.Social;
using Game.Windows;
using Game.Windows.UnityGui;
using Map;
using Map.Minions;
using Quests;

public class SynchronizeGameStates
{
  public static void OpenSelectStateWindow(string socialNetwork, Server.ServerModels.GameStateSocial socialGameState, Action OnSelectCurentState, Action OnSelectSocialState)
  {
    Map.Map.Instance.m_HUD.StartCoroutine(SynchronizeGameStates.WaitCloseAllDialogsAndWindows((Action) (() =>
    {
      Map.Map.Instance.m_HUD.SwitchHUDButtons(false, null);
      // Shows the local level next to the social state's level for comparison.
      ReplaceProfileWindow.ShowWindow(State.current.Level, socialGameState.level, (Action) (() =>
      {
        Map.Map.Instance.m_HUD.ForceBlockHud = false;
        DialogsManager.GetWindowFSMUnityUI("ReplaceProfileWindow", string.Empty).Hide(false, true);
        SynchronizeGameStates.SetUserName(socialNetwork);
        State.player.Save(true);
        Game.Social.Achievements.ReportAllAchievements();
        if (OnSelectCurentState == null)
          return;
        OnSelectCurentState();
      }), (Action) (() =>
      {
        // The HUD stays blocked while the confirm window is up. Confirming clears the block, and
        // going back returns to ReplaceProfileWindow, whose keep choice clears it.
        Map.Map.Instance.m_HUD.ForceBlockHud = true;
        DialogsManager.GetWindowFSMUnityUI("ReplaceProfileWindow", string.Empty).Hide(false, true);
        ReplaceProfileConfirmWindow.ShowWindow((Action) (() =>
        {
          Map.Map.Instance.m_HUD.ForceBlockHud = false;
          // Quests are reset before the social state data is applied and loaded again afterwards,
          // so they are rebuilt from that state.
          GameQuestsSingleton.Instance.QuestsManager.Reset();
          State.player.SetStateData(socialGameState.gameState);
          GameQuestsSingleton.Instance.QuestsManager.GeneralLoad();
          SynchronizeGameStates.SetUserName(socialNetwork);
          GameFinisherController.Instance.Clear();
          GameFinisherController.Instance.Init();
          DialogsManager.GetWindowFSMUnityUI("ReplaceProfileConfirmWindow", string.Empty).Hide(false, true);
          Main.Instance.synchronizer.ShowSync((Action) (() =>
          {
            // The map is hidden and the friend cache, achievements, desire managers and any
            // tutorial are cleared before Synchronize runs. OnSelectSocialState is called only
            // after all of that.
            Map.Map.Instance.gameObject.SetActive(false);
            State.player.Synchronized = false;
            State.player.IsSynchronizedWithFb = true;
            Friends.ClearCache();
            GameQuestsSingleton.Instance.ClearAchievementManager();
            GameQuestsSingleton.Instance.CharacterDesiresManager.Reset();
            GameQuestsSingleton.Instance.CharacterLocationDesiresManager.Reset();
            GameQuestsSingleton.Instance.CharacterHelpDesiresManager.Reset();
            if ((UnityEngine.Object) Tutorial.Instance != (UnityEngine.Object) null)
              Tutorial.Instance.CancelTutorial();
            Main.Instance.synchronizer.Synchronize();
            if (OnSelectSocialState == null)
              return;
            OnSelectSocialState();
          }));
        }), (Action) (() =>
        {
          DialogsManager.GetWindowFSMUnityUI("ReplaceProfileConfirmWindow", string.Empty).Hide(false, true);
          DialogsManager.GetWindowFSMUnityUI("ReplaceProfileWindow", string.Empty).Show(0.43f);
        }));
      }));
    })));
  }

  /// <summary>
  /// Each loop yields one frame at a time, and the checks run in order. A tutorial that starts
  /// after the first loop has passed is not checked again.
  /// </summary>
  public static IEnumerator WaitCloseAllDialogsAndWindows(Action canOpenAction)
  {
    Map.Map map = Map.Map.Instance;
    while (Tutorial.IsTutorialActive())
      yield return (object) null;
    while (Singleton<SpecialCitizensController>.Instance.WaitingDialog)
      yield return (object) null;
    while (DialogsManager.IsAnyWindowActive() || map.m_HUD.IsHudMoving || !map.m_HUD.IsHudShown)
      yield return (object) null;
    if (canOpenAction != null)
      canOpenAction();
  }

  /// <summary>
  /// Uses the current service's name only when key equals its SocialType and the player has that
  /// service connected; otherwise it uses the older provider's name. An empty name leaves the
  /// player's name unchanged, but Save(false) runs either way.
  /// </summary>
  public static void SetUserName(string key)
  {
    string name = string.Empty;
    if (key == SocialService.CurrentSocial.SocialType && State.player.connectedServices[(object) key] != null)
      name = SocialService.CurrentSocial.UserName;
    else
      name = SocialServiceOld.UserName;
    if (!string.IsNullOrEmpty(name))
    {
      State.player.Name = name;
      Main.Instance.map.m_HUD.UpdateGameTitle();
    }
    State.player.Save(false);
  }
}

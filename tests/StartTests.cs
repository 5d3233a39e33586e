using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start as the host does it: the loader scene into "game", the game's own start-up into the town and its save,
// with the server stand-in on this machine.
[Collection("Engine")]
public class StartTests
{
    /// <summary>What a new process starts without: the window cache that outlives the scene's objects; the configs the
    /// game keeps each in a static field of its own type (with the player's progress they hold); the sound player's
    /// mutes, the vibration switch and I2's language (read again from the saved choice).</summary>
    internal static void NewProcess()
    {
        EngineLoop.Reset();
        TouchLocker.Unlock(true);   // a new process starts with no touch lock
        foreach (string f in new[] { "m_windows", "_windowsUgui" })
            typeof(DialogsManager).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        foreach (Type t in typeof(DialogsManager).Assembly.GetTypes().Where(t => t.Name.EndsWith("Config") && !typeof(UnityEngine.Object).IsAssignableFrom(t)))
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.FieldType == t))
                f.SetValue(null, null);
        SoundManager.MuteMusic(false);
        SoundManager.MuteSFX(false);
        Adapters.DeviceAdapter.EnableVibration(true);
        typeof(I2.Loc.LocalizationManager).GetField("s_current", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1);
    }

    [Fact]
    public void StartRunsIntoTheTownAndTheSaveIsLoadedAgainOnTheNextStart()
    {
        using (var play = new Play(pastTutorials: false))
        {
            Assert.Equal("game", SceneManager.GetActiveScene().name);
            Assert.True(Map.Map.Instance.m_HUD.gameObject.activeInHierarchy);   // Map.OnEnable ran and the HUD is on
            Assert.True(Map.Map.Instance.MapObjectsController.mapObjects.Count > 0);   // the default town was laid out
            Assert.True(Tutorial.IsTutorialActive(Tutorial.Type.MapIntro));   // a new player's start-up: the intro
            Assert.Equal(1, RenvevoAdapter.instance.userBehaviorInfo.dailyLoginAmount);
            Assert.Contains(play.GameServer.Requests, r => r.StartsWith("load?"));
            Assert.Contains(play.GameServer.Requests, r => r.StartsWith("save?"));
            Tutorial.CompleteAllTutorials();
            Application.Quit();   // OnApplicationQuit: the game saves

            play.Boot();
            Assert.Equal(2, RenvevoAdapter.instance.userBehaviorInfo.dailyLoginAmount);
            Assert.False(Tutorial.IsTutorialActive());
            EngineLoop.RunFrames(10);
            Assert.True(RenvevoAdapter.instance.completePopupTask);   // the start-up popups' logic ran to its end
            play.NoFaults();
            Application.Quit();
            Assert.Contains("\"state\"", File.ReadAllText(Path.Combine(play.Data, "server", "server.json")));
        }
    }
}

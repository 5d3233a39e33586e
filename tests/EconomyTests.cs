using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Adapters;
using Game;
using Game.Windows.UnityGui;
using Map;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

// Player-service jobs (sound and vibration switches, the player's name), each on a game started through the host with
// the server stand-in.
[Collection("Engine")]
public class EconomyTests : IDisposable
{
    readonly string m_Data = Path.Combine(Path.GetTempPath(), "economy-tests-" + Guid.NewGuid().ToString("N"));
    readonly string m_Url;
    readonly List<string> m_Errors = new List<string>();
    GameServerStandIn.GameServer m_Server;

    public EconomyTests()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        m_Url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
        l.Stop();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string c, string s, LogType t) { if (t == LogType.Exception) m_Errors.Add(c + "\n" + s); }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        m_Server?.Dispose();
    }

    // A fresh start of the game process (as StartTests does it); the server keeps its data between starts.
    void Boot()
    {
        if (m_Server == null) m_Server = MatchGameHost.Program.StartServer(m_Url, m_Data);
        StartTests.NewProcess();
        m_Errors.Clear();   // the last run's objects are torn down by the reset, not by a quitting player
        MatchGameHost.Program.Start(m_Data, m_Url);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        EngineLoop.Run(() => (SceneManager.GetActiveScene().name == "game" && State.current.Synchronized) || DateTime.UtcNow > deadline);
        Assert.True(State.current.Synchronized);
        Assert.Empty(m_Errors);
    }

    // A part of a window that would come from an art prefab: a child object carrying the scripts the code looks for.
    static T Part<T>(GameObject parent, params Type[] with) where T : Component
    {
        var go = new GameObject(typeof(T).Name, with);
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }

    // The boot stops before the town makes the map's HUD; the parts the jobs below reach are given to the map bare.
    static void Hud()
    {
        var go = new GameObject("HUD");
        go.SetActive(false);
        UguiHud hud = go.AddComponent<UguiHud>();
        hud.m_LifeButton = Part<UnityUISimpleButton>(go, typeof(Button));
        hud.m_PrestigeProgress = Part<PrestigeCounter>(go);
        hud.m_PrestigeProgress.m_VillageName = Part<Text>(go);
        Singleton<Map.Map>.Instance.m_HUD = hud;
    }

    [Fact]
    public void SoundAndVibrationSwitchesAreSavedAtOnceAndAppliedOnTheNextStart()
    {
        Boot();
        EngineLoop.RunFrames(30);  // past the vibration throttle
        // As SettingsGUI's switches do.
        SoundController.MuteMusic();
        SoundController.MuteSfx();
        SoundController.DisableVibration(true);
        Assert.True(SoundManager.MusicMuted && SoundManager.SFXMuted);
        int vibrations = Handheld.vibrationCount;
        DeviceAdapter.Vibrate();  // as a super cell's blast does
        Assert.Equal(vibrations, Handheld.vibrationCount);
        var saved = Prefs.Load("global");  // the file, not the live store
        Assert.True(saved.Get<bool>("isMusicMuted") && saved.Get<bool>("isSoundMuted") && saved.Get<bool>("isVibrationDisable"));

        SoundManager.MuteMusic(false);  // a new process's sound player
        SoundManager.MuteSFX(false);
        Application.Quit();
        Boot();
        EngineLoop.RunFrames(30);
        Assert.True(SoundManager.MusicMuted && SoundManager.SFXMuted);
        DeviceAdapter.Vibrate();
        Assert.Equal(vibrations, Handheld.vibrationCount);

        SoundController.DisableVibration(false);
        DeviceAdapter.Vibrate();
        Assert.Equal(vibrations + 1, Handheld.vibrationCount);
    }

    [Fact]
    public void PlayerNameIsFilteredAgainstTheSensitiveWordsAndSavedOnlyWhenAccepted()
    {
        Boot();
        Hud();
        // The enter-name window (an art prefab) as its parts.
        var go = new GameObject("EnterNameWindow");
        go.SetActive(false);
        var w = go.AddComponent<EnterNameWindowUUI>();
        w.AlertSubwindow = Part<Transform>(go).gameObject;
        w.m_LoginOKButton = Part<UnityUISimpleButton>(go, typeof(Button));
        w.m_LoginFBButton = Part<UnityUISimpleButton>(go, typeof(Button));
        w.m_LoginFBButtonLabel = Part<Text>(go, typeof(Outline));
        w.EnabledLoginNicknameButton = Part<UnityUISimpleButton>(go, typeof(Button)).gameObject;
        w.DisabledLoginNicknameButton = Part<Transform>(go).gameObject;
        w.LoginDisabled = Part<Transform>(go).gameObject;
        w.InputField = Part<InputField>(go);
        Set(w, "_alertWindowCaptionLocalaze", Part<I2.Loc.Localize>(go, typeof(Text)));
        Set(w, "_rootConnectSocial", Part<Transform>(go).gameObject);
        go.SetActive(true);

        Func<string, bool> type = text =>  // the player types; the window checks the text each frame
        {
            w.InputField.text = text;
            EngineLoop.RunFrames(1);
            Assert.NotEqual(w.EnabledLoginNicknameButton.activeSelf, w.DisabledLoginNicknameButton.activeSelf);
            return w.EnabledLoginNicknameButton.activeSelf;
        };
        Assert.False(type("Theadmin"));  // a word from Resources/SensitiveWord
        Assert.True(w.AlertSubwindow.activeSelf);
        Assert.False(type("Bob"));  // too short
        Assert.False(type("Bo b"));  // Latin letters only
        Assert.True(type("Bo1b.by"));  // digits and punctuation are dropped
        Assert.Equal("Bobby", w.InputField.text);
        Assert.True(type("小明"));  // or Chinese only, shorter

        type("Bobby");
        w.EnabledLoginNicknameButton.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Bobby", State.player.Name);
        Assert.Equal("Bobby", State.player.EnteredName);
        Assert.Equal("Bobby", Singleton<Map.Map>.Instance.m_HUD.m_PrestigeProgress.m_VillageName.text);
        Assert.Equal("", w.InputField.text);
        Assert.Empty(m_Errors);
    }
}

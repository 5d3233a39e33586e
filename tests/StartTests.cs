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
    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>What a new process starts without: the window cache that outlives the scene's objects.</summary>
    internal static void NewProcess()
    {
        EngineLoop.Reset();
        TouchLocker.Unlock(true);   // a new process starts with no touch lock
        foreach (string f in new[] { "m_windows", "_windowsUgui" })
            typeof(DialogsManager).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    // The host's start, run until the boot is in the town: synchronised, the map and its HUD on, the clouds gone.
    static void Boot(string data, string server, List<string> faults)
    {
        NewProcess();
        faults.Clear();   // the last run's objects are torn down by the reset, not by a quitting player
        MatchGameHost.Program.Start(data, server);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        EngineLoop.Run(() => (SceneManager.GetActiveScene().name == "game" && Game.State.current.Synchronized
            && Game.Main.Instance.synchronizer.cloudsTransition != null && !Game.Main.Instance.synchronizer.IsSynchronizing) || DateTime.UtcNow > deadline);
    }

    [Fact]
    public void StartRunsIntoTheTownAndTheSaveIsLoadedAgainOnTheNextStart()
    {
        string data = Path.Combine(Path.GetTempPath(), "matchgame-start-" + Guid.NewGuid().ToString("N"));
        string server = "http://127.0.0.1:" + FreePort() + "/";
        var faults = new List<string>();
        Application.LogCallback onLog = (c, s, t) => { if (t == LogType.Exception) faults.Add(c + "\n" + s); };
        Application.logMessageReceived += onLog;
        try
        {
            using (var gameServer = MatchGameHost.Program.StartServer(server, data))
            {
                Boot(data, server, faults);
                Assert.Equal("game", SceneManager.GetActiveScene().name);
                Assert.True(Game.State.current.Synchronized);
                Assert.True(Map.Map.Instance.m_HUD.gameObject.activeInHierarchy);   // Map.OnEnable ran and the HUD is on
                Assert.True(Map.Map.Instance.MapObjectsController.mapObjects.Count > 0);   // the default town was laid out
                Assert.True(Tutorial.IsTutorialActive(Tutorial.Type.MapIntro));   // a new player's start-up: the intro
                Assert.Equal(1, RenvevoAdapter.instance.userBehaviorInfo.dailyLoginAmount);
                Assert.Contains(gameServer.Requests, r => r.StartsWith("load?"));
                Assert.Contains(gameServer.Requests, r => r.StartsWith("save?"));
                Assert.True(faults.Count == 0, string.Join("\n----\n", faults));
                Tutorial.CompleteAllTutorials();
                Application.Quit();   // OnApplicationQuit: the game saves

                Boot(data, server, faults);
                Assert.True(Game.State.current.Synchronized);
                Assert.Equal(2, RenvevoAdapter.instance.userBehaviorInfo.dailyLoginAmount);
                Assert.False(Tutorial.IsTutorialActive());
                EngineLoop.RunFrames(10);
                Assert.True(RenvevoAdapter.instance.completePopupTask);   // the start-up popups' logic ran to its end
                Assert.True(faults.Count == 0, string.Join("\n----\n", faults));
                Application.Quit();
            }
            Assert.Contains("\"state\"", File.ReadAllText(Path.Combine(data, "server", "server.json")));
        }
        finally { Application.logMessageReceived -= onLog; }
    }
}

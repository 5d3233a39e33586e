using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start as the host does it: the loader scene into "game", the game's own start-up and its save,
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

    static void Boot(string data, string server)
    {
        EngineLoop.Reset();
        TouchLocker.Unlock(true);   // a new process starts with no touch lock
        MatchGameHost.Program.Start(data, server);
        var deadline = DateTime.UtcNow.AddSeconds(30);
        EngineLoop.Run(() => (SceneManager.GetActiveScene().name == "game" && Game.State.current.Synchronized) || DateTime.UtcNow > deadline);
        Application.Quit();   // OnApplicationQuit: the game saves
    }

    [Fact]
    public void StartLoadsTheGameSceneSynchronizesAndTheSaveIsLoadedAgainOnTheNextStart()
    {
        string data = Path.Combine(Path.GetTempPath(), "matchgame-start-" + Guid.NewGuid().ToString("N"));
        string server = "http://127.0.0.1:" + FreePort() + "/";
        using (var gameServer = MatchGameHost.Program.StartServer(server, data))
        {
            Boot(data, server);
            Assert.Equal("game", SceneManager.GetActiveScene().name);
            Assert.True(Game.State.current.Synchronized);
            Assert.Equal(1, RenvevoAdapter.instance.userBehaviorInfo.dailyLoginAmount);
            Assert.Contains(gameServer.Requests, r => r.StartsWith("load?"));
            Assert.Contains(gameServer.Requests, r => r.StartsWith("save?"));

            Boot(data, server);
            Assert.True(Game.State.current.Synchronized);
            Assert.Equal(2, RenvevoAdapter.instance.userBehaviorInfo.dailyLoginAmount);
        }
        Assert.Contains("\"state\"", File.ReadAllText(Path.Combine(data, "server", "server.json")));
    }
}

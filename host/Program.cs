// The host program: does the Unity player's part and no more. It sets where the game keeps its data,
// points the server addresses at this machine, registers the scenes, loads the first one and runs the
// frame loop until Ctrl+C or Application.Quit.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MatchGameHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "save", server = "http://127.0.0.1:2017/", scene = null;
            int frames = 0;
            for (int i = 0; i < args.Length; i += 2)
            {
                if (args[i] == "--verbose") { Debug.ShowAllLogs = true; i--; }
                else if (i + 1 >= args.Length) { System.Console.Error.WriteLine("usage: MatchGameHost [--data DIR] [--server URL] [--frames N] [--scene NAME] [--verbose]"); return 2; }
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--server") server = args[i + 1];
                else if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
                else if (args[i] == "--scene") scene = args[i + 1];
                else { System.Console.Error.WriteLine("usage: MatchGameHost [--data DIR] [--server URL] [--frames N] [--scene NAME] [--verbose]"); return 2; }
            }
            Application.logMessageReceived += WriteLog;
            SceneManager.sceneLoaded += (scene, mode) => System.Console.WriteLine("[host] scene '" + scene.name + "' loaded");
            using var gameServer = StartServer(server, data);
            Start(data, server, scene);
            System.Console.CancelKeyPress += (s, e) => { e.Cancel = true; EngineLoop.Post(Application.Quit); };
            int frame = 0;
            EngineLoop.Run(() => frames > 0 && ++frame > frames);
            if (!EngineLoop.QuitRequested) Application.Quit();
            return 0;
        }

        /// <summary>The game server's stand-in, in-process, when the server setting names this machine.</summary>
        public static GameServerStandIn.GameServer StartServer(string server, string dataRoot)
        {
            var uri = new Uri(server);
            if (!System.Net.IPAddress.TryParse(uri.Host, out var ip) || !System.Net.IPAddress.IsLoopback(ip)) return null;
            return new GameServerStandIn.GameServer(server, Path.Combine(dataRoot, "server"));
        }

        /// <summary>Everything but the loop: data folder, server setting, scenes, the first scene (the loader, which leads
        /// into the game or the scene named).</summary>
        public static void Start(string dataRoot, string server, string scene = null)
        {
            Application.DataRoot = dataRoot;
            Server.ServerConfig.addressOverride = server;
            Scenes.Register(scene);
            Prefabs.Register();
            SceneManager.LoadScene(0);
            // The phone's side: the publisher SDK reports that it has started to the "Renvevo" object.
            EngineLoop.Post(() => GameObject.Find("Renvevo")?.SendMessage("SDKInit", "true", SendMessageOptions.DontRequireReceiver));
        }

        static void WriteLog(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Log) { System.Console.WriteLine(message); return; }
            System.Console.WriteLine(type + ": " + message);
            if (type == LogType.Exception) System.Console.WriteLine(stackTrace);
        }
    }
}

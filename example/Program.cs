// The start: the two stand-in servers on this machine, then the client's scene 0 (or, asked for, the ad-points
// game's scene with its ad server, or the developers' test scene), then the frame loop at the target frame rate until the process is stopped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Hope.Stubs.GameServer;
using Doozy.Engine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Hope.Example
{
    public static class Program
    {
        public const int GameServerPort = 5055;
        public const int ApiServerPort = 5080;

        public const int AdServerPort = 5090;

        /// <summary>
        /// No argument: the client. "TTGame" and its ad slots (slotId=points): the ad-points game instead, with its ad server.
        /// "TestScene": the developers' test scene instead, with the same stand-in servers as the client.
        /// </summary>
        public static void Main(string[] args)
        {
            var stops = new List<Action>();
            bool adGame = args.Length > 0 && args[0] == Host.TTGameSceneName;
            if (adGame)
            {
                var slots = Hope.Stubs.AdServer.AdServer.ParseSlots(args.Skip(1));
                if (slots == null)
                {
                    Console.Error.WriteLine("usage: Hope.Example [TTGame <slotId>=<points> ...]");
                    Environment.Exit(2);
                }
                var adServer = new Hope.Stubs.AdServer.AdServer(slots);
                adServer.Start(AdServerPort);
                stops.Add(adServer.Stop);
                Console.WriteLine($"ad server stand-in on 127.0.0.1:{AdServerPort}, {slots.Length} ad slots");
            }
            else
            {
                var gameServer = new GameServer(ReplyTable.Load(Path.Combine(AppContext.BaseDirectory, "replies.json")));
                gameServer.Start(GameServerPort);
                var apiServer = new Hope.Stubs.ApiServer.ApiServer(GameServerPort);
                apiServer.Start(ApiServerPort);
                stops.Add(gameServer.Stop);
                stops.Add(apiServer.Stop);
                Console.WriteLine($"game server stand-in on 127.0.0.1:{GameServerPort}, web API stand-in on 127.0.0.1:{ApiServerPort}");
            }

            Host.Setup(Path.Combine(AppContext.BaseDirectory, "PersistentData"));
            // What Unity's editor would show: each scene loaded and each view shown.
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[host] scene {scene.name} loaded");
            var shown = new HashSet<UIView>();
            if (adGame || args.FirstOrDefault() == Host.TestSceneName) SceneManager.LoadScene(args[0]);
            else EngineHost.LoadFirstScene();
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            while (!stop.IsSet)
            {
                float frame = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                EngineHost.RunFrame(frame);
                foreach (var view in UIView.Database.Where(v => v.IsVisible && shown.Add(v)).ToList())
                    Console.WriteLine($"[host] view {view.ViewCategory}/{view.ViewName} shown");
                shown.RemoveWhere(v => !v.IsVisible);
                stop.Wait(TimeSpan.FromSeconds(frame));
            }
            stops.ForEach(halt => halt());
        }
    }
}

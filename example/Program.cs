// The start: the two stand-in servers on this machine, then the client's scene 0, then the frame loop at the
// client's target frame rate until the process is stopped.
using System;
using System.IO;
using System.Threading;
using Hope.Stubs.GameServer;
using UnityEngine;

namespace Hope.Example
{
    public static class Program
    {
        public const int GameServerPort = 5055;
        public const int ApiServerPort = 5080;

        public static void Main(string[] args)
        {
            var gameServer = new GameServer(ReplyTable.Load(Path.Combine(AppContext.BaseDirectory, "replies.json")));
            gameServer.Start(GameServerPort);
            var apiServer = new Hope.Stubs.ApiServer.ApiServer(GameServerPort);
            apiServer.Start(ApiServerPort);
            Console.WriteLine($"game server stand-in on 127.0.0.1:{GameServerPort}, web API stand-in on 127.0.0.1:{ApiServerPort}");

            Host.Setup(Path.Combine(AppContext.BaseDirectory, "PersistentData"));
            EngineHost.LoadFirstScene();
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            while (!stop.IsSet)
            {
                float frame = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                EngineHost.RunFrame(frame);
                stop.Wait(TimeSpan.FromSeconds(frame));
            }
            gameServer.Stop();
            apiServer.Stop();
        }
    }
}

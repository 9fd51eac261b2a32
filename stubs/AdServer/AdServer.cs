// Stand-in for the ad server of the ad-points game (TTTapManager.AdServer): ad services are not rebuilt, this
// one hands out its ad slots in turn and tells what an ad watched on a slot is worth, on 127.0.0.1.
//
// Run: dotnet run --project stubs/AdServer -- <port> <slotId>=<points> ...   (port 0 takes a free one)
// Routes (plain text answers; query app_id, last_slot_id, device_id, union_id):
//   GET api/ask/adid     the slot after last_slot_id (the first when it is empty); 404 when no slot is left
//   GET api/ask/advalue  &rid=  the points of an ad watched on last_slot_id; 404 for an unknown slot, 400 without rid
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Hope.Stubs.AdServer
{
    public class AdServer : IDisposable {
        readonly List<(string SlotId, long Points)> slots;
        WebApplication app;

        /// <summary>Each request's path and query, in the order they came.</summary>
        public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();

        public AdServer(params (string SlotId, long Points)[] slots) {
            this.slots = slots.ToList();
        }

        /// <summary>Port 0 takes a free port. Returns the port listened on.</summary>
        public int Start(int port) {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            app = builder.Build();
            app.Urls.Add($"http://127.0.0.1:{port}");
            app.Run(context => {
                var request = context.Request;
                Received.Enqueue(request.Path + request.QueryString);
                var (status, body) = Route(request.Path.Value.Trim('/'), request.Query["last_slot_id"].FirstOrDefault() ?? "", request.Query["rid"].FirstOrDefault());
                return Results.Text(body, "text/plain", System.Text.Encoding.UTF8, status).ExecuteAsync(context);
            });
            app.StartAsync().Wait();
            return new Uri(app.Urls.First()).Port;
        }

        public void Stop() => app?.StopAsync().Wait();

        public void Dispose() => Stop();

        (int Status, string Body) Route(string path, string lastSlotId, string rid) {
            int last = slots.FindIndex(s => s.SlotId == lastSlotId);
            switch (path) {
                case "api/ask/adid":
                    if (lastSlotId != "" && last < 0) return (404, "未知广告位");
                    return last + 1 < slots.Count ? (200, slots[last + 1].SlotId) : (404, "没有可用的广告位");
                case "api/ask/advalue":
                    if (string.IsNullOrEmpty(rid)) return (400, "缺少rid");
                    return last < 0 ? (404, "未知广告位") : (200, slots[last].Points.ToString());
            }
            return (404, "not found");
        }

        /// <summary>Slots given as slotId=points; null when one is not in that form.</summary>
        public static (string SlotId, long Points)[] ParseSlots(IEnumerable<string> args) {
            var pairs = args.Select(a => a.Split('=')).ToList();
            if (pairs.Any(p => p.Length != 2 || !long.TryParse(p[1], out _))) return null;
            return pairs.Select(p => (p[0], long.Parse(p[1]))).ToArray();
        }

        public static void Main(string[] args) {
            var slots = ParseSlots(args.Skip(1));
            if (args.Length < 1 || !int.TryParse(args[0], out int port) || slots == null) {
                Console.Error.WriteLine("usage: AdServer <port> <slotId>=<points> ...");
                Environment.Exit(2);
                return;
            }
            var server = new AdServer(slots);
            Console.WriteLine($"ad server stand-in on http://127.0.0.1:{server.Start(port)}/, {slots.Length} ad slots");
            server.app.WaitForShutdown();
        }
    }
}

// Stand-in for the game server: not the real one; it answers each operation from a reply table so the client can run.
//
// Run: dotnet run --project stubs/GameServer -- <port> [reply file]   (listens on 127.0.0.1; the file defaults to replies.json)
//
// Reply file (JSON). A code is a number or the name of its member in the client's enums (OperationCode,
// OperationEventCode, EventCode, SubEventCode); "note" properties are ignored. An Event operation is
// OperationCode.Event with its sub-code under ParameterCode.SubOperationCode; a sub-event is EventCode.SubEvent
// with its code under SubParam.SubEventCode.
// {
//   "operations": { "<OperationCode>": Reply },
//   "events":     { "<OperationEventCode>": Reply }
// }
// Reply:  { "returnCode": 0, "debugMessage": "text", "parameters": Parameters,
//           "events":    [ { "code": <EventCode>, "parameters": Parameters } ],         pushed after the answer
//           "subEvents": [ { "code": <SubEventCode>, "parameters": Parameters } ] }   pushed after the events
// Parameters: { "<key 0-255>": Value }
// Value: one property naming the CLR type the client reads back:
//   {"byte": 1} {"bool": true} {"short": 1} {"int": 1} {"long": 1} {"float": 1.5} {"double": 1.5} {"string": "x"}
//   {"bytes": "hex"}  {"int[]": [1, 2]} (also byte[]... string[] of the scalars above)  {"dict": Parameters}
//   {"dict[]": [Parameters, ...]}  {"object[]": [Value, ...]}  {"list": [Value, ...]} (a List<object>)
//   {"custom": <registered type code>, "hex": "bytes as the type's serializer writes them"}  {"null": null}
// An operation (or Event sub-code) with no entry is logged and answered with return code 0 and no parameters.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Newtonsoft.Json.Linq;

namespace Hope.Stubs.GameServer
{
    public class Reply {
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
        /// <summary>Pushed in order after the answer; sub-events are events too (see ReplyTable.SubEvent).</summary>
        public List<EventData> Events = new List<EventData>();
    }

    public class ReplyTable {
        public byte EventOperation = (byte)OperationCode.Event;
        public byte SubOperationKey = (byte)ParameterCode.SubOperationCode;
        public byte SubEventCode = (byte)EventCode.SubEvent;
        public byte SubEventKey = (byte)SubParam.SubEventCode;
        public Dictionary<byte, Reply> Operations = new Dictionary<byte, Reply>();
        public Dictionary<short, Reply> Events = new Dictionary<short, Reply>();

        /// <summary>A sub-event: event SubEventCode with the sub-code as a short under SubEventKey.</summary>
        public EventData SubEvent(short code, Dictionary<byte, object> parameters) {
            var eventData = new EventData { Code = SubEventCode, Parameters = new Dictionary<byte, object>(parameters) };
            eventData.Parameters[SubEventKey] = code;
            return eventData;
        }

        /// <summary>The reply for a request, or null; name describes the request for the log.</summary>
        public Reply Find(OperationRequest request, out string name) {
            name = "operation " + request.OperationCode;
            if (request.OperationCode == EventOperation && request.Parameters.TryGetValue(SubOperationKey, out var sub)) {
                short code = Convert.ToInt16(sub);
                name = "event operation " + code;
                return Events.TryGetValue(code, out var eventReply) ? eventReply : null;
            }
            return Operations.TryGetValue(request.OperationCode, out var reply) ? reply : null;
        }

        public static ReplyTable Load(string path) {
            var root = JObject.Parse(File.ReadAllText(path));
            var table = new ReplyTable();
            foreach (var p in Entries(root["operations"])) table.Operations[Code<OperationCode, byte>(p.Name)] = table.ReadReply((JObject)p.Value);
            foreach (var p in Entries(root["events"])) table.Events[Code<OperationEventCode, short>(p.Name)] = table.ReadReply((JObject)p.Value);
            return table;
        }

        /// <summary>A code given as a number or as the name of an enum member.</summary>
        static TValue Code<TEnum, TValue>(string text) where TEnum : struct, Enum =>
            (TValue)Convert.ChangeType(Enum.TryParse<TEnum>(text, out var member) ? (object)member : text, typeof(TValue));

        static IEnumerable<JProperty> Entries(JToken section) =>
            (section as JObject)?.Properties().Where(p => p.Name != "note") ?? Enumerable.Empty<JProperty>();

        Reply ReadReply(JObject o) {
            var reply = new Reply {
                ReturnCode = (short?)o["returnCode"] ?? 0,
                DebugMessage = (string)o["debugMessage"],
                Parameters = ReadParameters(o["parameters"]),
            };
            foreach (var e in o["events"] ?? new JArray()) {
                reply.Events.Add(new EventData { Code = Code<EventCode, byte>((string)e["code"]), Parameters = ReadParameters(e["parameters"]) });
            }
            foreach (var e in o["subEvents"] ?? new JArray()) {
                reply.Events.Add(SubEvent(Code<SubEventCode, short>((string)e["code"]), ReadParameters(e["parameters"])));
            }
            return reply;
        }

        static readonly Dictionary<string, Type> Scalars = new Dictionary<string, Type> {
            ["byte"] = typeof(byte), ["bool"] = typeof(bool), ["short"] = typeof(short), ["int"] = typeof(int),
            ["long"] = typeof(long), ["float"] = typeof(float), ["double"] = typeof(double), ["string"] = typeof(string),
        };

        static Dictionary<byte, object> ReadParameters(JToken o) =>
            Entries(o).ToDictionary(p => byte.Parse(p.Name), p => ReadValue(p.Value));

        static object ReadValue(JToken token) {
            var p = ((JObject)token).Properties().First();
            if (Scalars.TryGetValue(p.Name, out var type)) return p.Value.ToObject(type);
            switch (p.Name) {
                case "null": return null;
                case "bytes": return Convert.FromHexString((string)p.Value);
                case "dict": return ReadParameters(p.Value);
                case "dict[]": return p.Value.Select(ReadParameters).ToArray();
                case "object[]": return p.Value.Select(ReadValue).ToArray();
                case "list": return p.Value.Select(ReadValue).ToList();
                case "custom": return new CustomData((byte)p.Value, Convert.FromHexString((string)token["hex"]));
            }
            if (p.Name.EndsWith("[]") && Scalars.TryGetValue(p.Name[..^2], out type)) {
                var items = p.Value.Select(v => v.ToObject(type)).ToArray();
                var array = Array.CreateInstance(type, items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            throw new InvalidDataException("unknown value type " + p.Name);
        }
    }

    /// <summary>
    /// Listens on 127.0.0.1 and answers each client's operations from the table, one thread per
    /// client. Received requests are kept in Received.
    /// </summary>
    public class GameServer : IDisposable {
        readonly ReplyTable table;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;
        public readonly ConcurrentQueue<OperationRequest> Received = new ConcurrentQueue<OperationRequest>();
        public Action<string> Log = Console.WriteLine;

        public GameServer(ReplyTable table) {
            this.table = table;
        }

        /// <summary>Port 0 takes a free port. Returns the port listened on.</summary>
        public int Start(int port) {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Stops listening and closes every client link.</summary>
        public void Stop() {
            listener?.Stop();
            lock (clients) {
                foreach (var client in clients) client.Close();
                clients.Clear();
            }
        }

        public void Dispose() => Stop();

        void Accept() {
            try {
                while (true) {
                    var client = listener.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            } catch (SocketException) {
            } catch (ObjectDisposedException) {
            }
        }

        void Serve(TcpClient client) {
            try {
                var stream = client.GetStream();
                byte[] frame;
                while ((frame = Wire.ReadFrame(stream)) != null) {
                    var message = Wire.Unpack(frame);
                    if (message is string appName) {
                        Log($"client connected, app {appName}");
                        Wire.WriteFrame(stream, Wire.PackInit(appName));
                    }
                    else if (message is OperationRequest request) {
                        Received.Enqueue(request);
                        Answer(stream, request);
                    }
                }
            } catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidDataException) {
            } finally {
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        void Answer(Stream stream, OperationRequest request) {
            var reply = table.Find(request, out string name);
            if (reply == null) {
                Log($"no reply for {name}; answering 0");
                reply = new Reply();
            }
            Wire.WriteFrame(stream, Wire.Pack(new OperationResponse {
                OperationCode = request.OperationCode, ReturnCode = reply.ReturnCode,
                DebugMessage = reply.DebugMessage, Parameters = reply.Parameters,
            }));
            foreach (var eventData in reply.Events) {
                Wire.WriteFrame(stream, Wire.Pack(eventData));
            }
        }

        public static void Main(string[] args) {
            if (args.Length < 1 || !int.TryParse(args[0], out int port)) {
                Console.Error.WriteLine("usage: GameServer <port> [reply file]");
                Environment.Exit(2);
                return;
            }
            var file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "replies.json");
            var server = new GameServer(ReplyTable.Load(file));
            Console.WriteLine($"game server stand-in on 127.0.0.1:{server.Start(port)}, replies from {file}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            server.Stop();
        }
    }
}

// Stand-in for the Photon client library: a peer over TCP to a server on this machine, speaking the format in Wire.cs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
    /// <summary>Connect and Disconnect have Photon's numbers, which the client compares with (1024 is connected).</summary>
    public enum StatusCode {
        /// <summary>
        /// Values after 1041 just count up here, so they need not equal the library's codes.
        /// </summary>
        Disconnect = 1025, Connect = 1024, Connected = Connect,
        DisconnectByServer = 1041, DisconnectByServerUserLimit, DisconnectByServerLogic, TimeoutDisconnect,
        Exception, ExceptionOnConnect, SecurityExceptionOnConnect, InternalReceiveException, SendError,
        QueueOutgoingReliableWarning, QueueOutgoingUnreliableWarning, QueueOutgoingAcksWarning,
        QueueIncomingReliableWarning, QueueIncomingUnreliableWarning, QueueSentWarning,
        TcpRouterResponseOk, TcpRouterResponseNodeIdUnknown, TcpRouterResponseEndpointUnknown, TcpRouterResponseNodeNotReady,
        EncryptionEstablished, EncryptionFailedToEstablish,
    }

    /// <summary>The stand-in always uses TCP, whatever is asked.</summary>
    public enum ConnectionProtocol { Udp }

    public enum DebugLevel { Error }

    public interface IPhotonPeerListener {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public class OperationRequest {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
    }

    public class OperationResponse {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
    }

    public class EventData {
        public byte Code;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
        public object this[byte key] => Parameters.TryGetValue(key, out var value) ? value : null;
    }

    /// <summary>Counts messages while the peer's TrafficStatsEnabled is on. Control commands are the connect handshake (app name out, server's answer in).</summary>
    public class TrafficStats {
        public int ReliableCommandCount { get; internal set; }
        public int UnreliableCommandCount { get; internal set; }
        public int ControlCommandCount { get; internal set; }
    }

    /// <summary>
    /// Connect opens the link on a background thread, which then reads frames into a queue.
    /// Service, called by the owner each frame, sends the queued operations and hands statuses,
    /// responses and events to the listener on the calling thread.
    /// </summary>
    public class PhotonPeer {
        class Link {
            public TcpClient Tcp = new TcpClient { NoDelay = true };
            public NetworkStream Stream;
        }

        readonly IPhotonPeerListener listener;
        readonly object gate = new object();
        readonly ConcurrentQueue<object> incoming = new ConcurrentQueue<object>();
        readonly ConcurrentQueue<byte[]> outgoing = new ConcurrentQueue<byte[]>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        long lastSendMs;
        volatile Link link;

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocol) {
            this.listener = listener;
        }

        public int ChannelCount { get; set; } = 2;
        public bool TrafficStatsEnabled { get; set; }
        public TrafficStats TrafficStatsIncoming { get; } = new TrafficStats();
        public TrafficStats TrafficStatsOutgoing { get; } = new TrafficStats();
        public int QueuedOutgoingCommands => outgoing.Count;
        /// <summary>
        /// Photon averages this over acknowledgements. Here it is the time from the last send to
        /// the Service call that hands out a response.
        /// </summary>
        public int RoundTripTime { get; private set; }
        /// <summary>
        /// WarningSize is only stored, and no queue warning status is ever raised, unlike Photon.
        /// </summary>
        public int WarningSize { get; set; } = 100;
        public int CommandBufferSize { get; set; } = 100;
        public int CommandLogSize { get; set; }
        /// <summary>
        /// No pings are sent here, unlike Photon.
        /// </summary>
        public int TimePingInterval { get; set; } = 1000;
        /// <summary>Milliseconds a connect may take.</summary>
        public int DisconnectTimeout { get; set; } = 10000;

        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod deserializeMethod) {
            return Wire.RegisterType(customType, code, serializeMethod, deserializeMethod);
        }

        /// <summary>
        /// serverAddress is "host:port". False when already connected or the address can't be read;
        /// otherwise the outcome arrives in Service as Connect or ExceptionOnConnect. Only this
        /// machine's addresses are reached: the game server stand-in runs here.
        /// </summary>
        public bool Connect(string serverAddress, string applicationName) {
            int colon = serverAddress?.LastIndexOf(':') ?? -1;
            if (colon < 0 || !int.TryParse(serverAddress.Substring(colon + 1), out int port)) {
                return false;
            }
            var own = new Link();
            lock (gate) {
                if (link != null) return false;
                link = own;
            }
            string host = serverAddress.Substring(0, colon);
            new Thread(() => Run(own, host, port, applicationName)) { IsBackground = true }.Start();
            return true;
        }

        void Run(Link own, string host, int port, string applicationName) {
            try {
                var addresses = Dns.GetHostAddresses(host);
                if (addresses.Length == 0 || !addresses.All(IPAddress.IsLoopback)) {
                    throw new SocketException((int)SocketError.AccessDenied);
                }
                if (!own.Tcp.ConnectAsync(addresses, port).Wait(DisconnectTimeout)) {
                    throw new TimeoutException("connect timed out");
                }
                own.Stream = own.Tcp.GetStream();
                Wire.WriteFrame(own.Stream, Wire.PackInit(applicationName));
                var answer = Wire.ReadFrame(own.Stream);
                if (answer == null || !(Wire.Unpack(answer) is string)) {
                    throw new SocketException((int)SocketError.ConnectionRefused);
                }
            } catch (Exception e) {
                End(own, StatusCode.ExceptionOnConnect, e.GetBaseException().Message);
                return;
            }
            if (TrafficStatsEnabled) {
                TrafficStatsOutgoing.ControlCommandCount++;
                TrafficStatsIncoming.ControlCommandCount++;
            }
            lock (gate) {
                if (link != own) return;
                incoming.Enqueue(StatusCode.Connect);
            }
            while (true) {
                try {
                    var frame = Wire.ReadFrame(own.Stream);
                    if (frame == null) {
                        End(own, StatusCode.DisconnectByServer, null);
                        return;
                    }
                    incoming.Enqueue(Wire.Unpack(frame));
                } catch (Exception e) {
                    End(own, StatusCode.InternalReceiveException, e.Message);
                    return;
                }
            }
        }

        /// <summary>Closes the link; the status is reported only while it is still this peer's link.</summary>
        void End(Link own, StatusCode status, string message) {
            lock (gate) {
                if (link == own) {
                    link = null;
                    if (message != null) incoming.Enqueue(message);
                    incoming.Enqueue(status);
                }
            }
            own.Tcp.Close();
        }

        public void Disconnect() {
            Link old;
            lock (gate) {
                old = link;
                if (old == null) return;
                link = null;
                incoming.Enqueue(StatusCode.Disconnect);
            }
            old.Tcp.Close();
        }

        /// <summary>Queues the operation for the next Service. False when not connected or the channel is out of range.</summary>
        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId = 0) {
            if (link?.Stream == null || channelId >= ChannelCount) {
                return false;
            }
            // Reliable or not, every operation goes over the one TCP stream. sendReliable only
            // picks the counter.
            outgoing.Enqueue(Wire.Pack(new OperationRequest { OperationCode = customOpCode, Parameters = customOpParameters }));
            if (TrafficStatsEnabled) {
                if (sendReliable) TrafficStatsOutgoing.ReliableCommandCount++;
                else TrafficStatsOutgoing.UnreliableCommandCount++;
            }
            return true;
        }

        public void Service() {
            var own = link;
            while (outgoing.TryDequeue(out var frame)) {
                if (own?.Stream == null) continue;
                try {
                    Wire.WriteFrame(own.Stream, frame);
                    lastSendMs = clock.ElapsedMilliseconds;
                } catch (Exception e) {
                    End(own, StatusCode.SendError, e.Message);
                    own = null;
                }
            }
            while (incoming.TryDequeue(out var item)) {
                switch (item) {
                    case string message:
                        listener.DebugReturn(DebugLevel.Error, message);
                        break;
                    case StatusCode status:
                        listener.OnStatusChanged(status);
                        break;
                    case OperationResponse response:
                        RoundTripTime = (int)(clock.ElapsedMilliseconds - lastSendMs);
                        if (TrafficStatsEnabled) TrafficStatsIncoming.ReliableCommandCount++;
                        listener.OnOperationResponse(response);
                        break;
                    case EventData eventData:
                        if (TrafficStatsEnabled) TrafficStatsIncoming.ReliableCommandCount++;
                        listener.OnEvent(eventData);
                        break;
                }
            }
        }

        public string VitalStatsToString(bool all) {
            var text = $"Rtt(ms): {RoundTripTime} Out queue: {QueuedOutgoingCommands} In queue: {incoming.Count}";
            if (all) {
                text += $"\nIn reliable: {TrafficStatsIncoming.ReliableCommandCount} unreliable: {TrafficStatsIncoming.UnreliableCommandCount} control: {TrafficStatsIncoming.ControlCommandCount}" +
                    $"\nOut reliable: {TrafficStatsOutgoing.ReliableCommandCount} unreliable: {TrafficStatsOutgoing.UnreliableCommandCount} control: {TrafficStatsOutgoing.ControlCommandCount}";
            }
            return text;
        }
    }
}

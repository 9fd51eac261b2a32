// Stand-in: the wire format shared by the Photon client stand-in and the game server stand-in (our own format, not Photon's).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
    public delegate byte[] SerializeMethod(object customObject);
    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    /// <summary>
    /// A value of a registered custom type that this side has not registered: code and bytes are kept
    /// and written back unchanged.
    /// </summary>
    public class CustomData {
        public byte Code;
        public byte[] Data;
        public CustomData(byte code, byte[] data) { Code = code; Data = data; }
    }

    /// <summary>
    /// Frame: int32 length, then the message. Message: kind byte, then
    /// Init: app name (the client's first frame; the server answers with an Init) | Request: op code, parameters | Response: op code, short return code, debug
    /// message, parameters | Event: event code, parameters.
    /// Value: a type tag, then the body. Arrays and lists carry an element type, a count and tagged
    /// elements; custom types carry their registered code and length-prefixed bytes.
    /// </summary>
    public static class Wire {
        public const byte Init = 0, Request = 1, Response = 2, Event = 3;
        const byte TNull = 0, TCustom = 11, TArray = 12, TList = 13, TObject = 14, TDictionary = 15;
        // Index in this table is the tag of the type.
        static readonly Type[] Tagged = { null, typeof(byte), typeof(bool), typeof(short), typeof(int), typeof(long),
            typeof(float), typeof(double), typeof(string), typeof(byte[]), typeof(Dictionary<byte, object>) };

        static readonly ConcurrentDictionary<Type, (byte code, SerializeMethod write)> byType = new ConcurrentDictionary<Type, (byte, SerializeMethod)>();
        static readonly ConcurrentDictionary<byte, (Type type, DeserializeMethod read)> byCode = new ConcurrentDictionary<byte, (Type, DeserializeMethod)>();

        /// <summary>False when the type or the code is already registered.</summary>
        public static bool RegisterType(Type type, byte code, SerializeMethod serialize, DeserializeMethod deserialize) {
            if (byType.ContainsKey(type) || !byCode.TryAdd(code, (type, deserialize))) {
                return false;
            }
            byType[type] = (code, serialize);
            return true;
        }

        public static void WriteFrame(Stream stream, byte[] message) {
            var frame = new byte[4 + message.Length];
            BitConverter.TryWriteBytes(frame.AsSpan(0, 4), message.Length);
            message.CopyTo(frame, 4);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>Null when the stream ends before a frame starts.</summary>
        public static byte[] ReadFrame(Stream stream) {
            var head = new byte[4];
            if (!ReadAll(stream, head, true)) {
                return null;
            }
            int length = BitConverter.ToInt32(head, 0);
            if (length < 0) {
                throw new InvalidDataException("negative frame length");
            }
            var message = new byte[length];
            ReadAll(stream, message, false);
            return message;
        }

        static bool ReadAll(Stream stream, byte[] buffer, bool endAllowed) {
            for (int done = 0; done < buffer.Length;) {
                int n = stream.Read(buffer, done, buffer.Length - done);
                if (n == 0) {
                    if (endAllowed && done == 0) return false;
                    throw new EndOfStreamException();
                }
                done += n;
            }
            return true;
        }

        public static byte[] PackInit(string appName) => Pack(Init, w => w.Write(appName ?? ""));
        public static byte[] Pack(OperationRequest request) => Pack(Request, w => { w.Write(request.OperationCode); WriteParameters(w, request.Parameters); });
        public static byte[] Pack(OperationResponse response) => Pack(Response, w => {
            w.Write(response.OperationCode);
            w.Write(response.ReturnCode);
            WriteValue(w, response.DebugMessage);
            WriteParameters(w, response.Parameters);
        });
        public static byte[] Pack(EventData eventData) => Pack(Event, w => { w.Write(eventData.Code); WriteParameters(w, eventData.Parameters); });

        static byte[] Pack(byte kind, Action<BinaryWriter> body) {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms, Encoding.UTF8)) {
                w.Write(kind);
                body(w);
            }
            return ms.ToArray();
        }

        /// <summary>Gives the app name (string) of an Init, an OperationRequest, OperationResponse or EventData.</summary>
        public static object Unpack(byte[] message) {
            using (var r = new BinaryReader(new MemoryStream(message), Encoding.UTF8)) {
                switch (r.ReadByte()) {
                    case Init:
                        return r.ReadString();
                    case Request:
                        return new OperationRequest { OperationCode = r.ReadByte(), Parameters = ReadParameters(r) };
                    case Response:
                        return new OperationResponse {
                            OperationCode = r.ReadByte(), ReturnCode = r.ReadInt16(),
                            DebugMessage = (string)ReadValue(r), Parameters = ReadParameters(r)
                        };
                    case Event:
                        return new EventData { Code = r.ReadByte(), Parameters = ReadParameters(r) };
                    default:
                        throw new InvalidDataException("unknown message kind");
                }
            }
        }

        public static void WriteParameters(BinaryWriter w, Dictionary<byte, object> parameters) {
            w.Write(parameters?.Count ?? 0);
            if (parameters == null) return;
            foreach (var pair in parameters) {
                w.Write(pair.Key);
                WriteValue(w, pair.Value);
            }
        }

        public static Dictionary<byte, object> ReadParameters(BinaryReader r) {
            int count = r.ReadInt32();
            var parameters = new Dictionary<byte, object>(count);
            for (int i = 0; i < count; i++) {
                byte key = r.ReadByte();
                parameters[key] = ReadValue(r);
            }
            return parameters;
        }

        public static void WriteValue(BinaryWriter w, object value) {
            if (value == null) {
                w.Write(TNull);
                return;
            }
            var type = value.GetType();
            if (type.IsEnum) {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(type));
                type = value.GetType();
            }
            int tag = Array.IndexOf(Tagged, type);
            if (tag > 0) {
                w.Write((byte)tag);
                switch (value) {
                    case byte v: w.Write(v); break;
                    case bool v: w.Write(v); break;
                    case short v: w.Write(v); break;
                    case int v: w.Write(v); break;
                    case long v: w.Write(v); break;
                    case float v: w.Write(v); break;
                    case double v: w.Write(v); break;
                    case string v: w.Write(v); break;
                    case byte[] v: w.Write(v.Length); w.Write(v); break;
                    case Dictionary<byte, object> v: WriteParameters(w, v); break;
                }
            }
            else if (type.IsArray || (value is IList && type.IsGenericType)) {
                w.Write(type.IsArray ? TArray : TList);
                WriteElementType(w, type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0]);
                var list = (IList)value;
                w.Write(list.Count);
                foreach (var item in list) {
                    WriteValue(w, item);
                }
            }
            else if (value is IDictionary dictionary && type.IsGenericType) {
                // A typed dictionary: key and value types, a count, then tagged keys and values.
                w.Write(TDictionary);
                WriteElementType(w, type.GetGenericArguments()[0]);
                WriteElementType(w, type.GetGenericArguments()[1]);
                w.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary) {
                    WriteValue(w, entry.Key);
                    WriteValue(w, entry.Value);
                }
            }
            else if (value is CustomData custom) {
                WriteCustom(w, custom.Code, custom.Data);
            }
            else if (byType.TryGetValue(type, out var entry)) {
                WriteCustom(w, entry.code, entry.write(value));
            }
            else {
                throw new ArgumentException("cannot serialize type " + type);
            }
        }

        static void WriteCustom(BinaryWriter w, byte code, byte[] data) {
            w.Write(TCustom);
            w.Write(code);
            w.Write(data.Length);
            w.Write(data);
        }

        static void WriteElementType(BinaryWriter w, Type type) {
            int tag = Array.IndexOf(Tagged, type);
            if (tag > 0) {
                w.Write((byte)tag);
            }
            else if (byType.TryGetValue(type, out var entry)) {
                w.Write(TCustom);
                w.Write(entry.code);
            }
            else {
                w.Write(TObject);
            }
        }

        public static object ReadValue(BinaryReader r) {
            byte tag = r.ReadByte();
            switch (tag) {
                case TNull: return null;
                case 1: return r.ReadByte();
                case 2: return r.ReadBoolean();
                case 3: return r.ReadInt16();
                case 4: return r.ReadInt32();
                case 5: return r.ReadInt64();
                case 6: return r.ReadSingle();
                case 7: return r.ReadDouble();
                case 8: return r.ReadString();
                case 9: return r.ReadBytes(r.ReadInt32());
                case 10: return ReadParameters(r);
                case TCustom: {
                    byte code = r.ReadByte();
                    var data = r.ReadBytes(r.ReadInt32());
                    return byCode.TryGetValue(code, out var entry) ? entry.read(data) : new CustomData(code, data);
                }
                case TArray:
                case TList: {
                    var elementType = ReadElementType(r);
                    int count = r.ReadInt32();
                    var list = tag == TArray ? (IList)Array.CreateInstance(elementType, count)
                        : (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType), count);
                    for (int i = 0; i < count; i++) {
                        var item = ReadValue(r);
                        if (tag == TArray) list[i] = item;
                        else list.Add(item);
                    }
                    return list;
                }
                case TDictionary: {
                    var keyType = ReadElementType(r);
                    var valueType = ReadElementType(r);
                    var dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
                    int count = r.ReadInt32();
                    for (int i = 0; i < count; i++) {
                        var key = ReadValue(r);
                        dictionary[key] = ReadValue(r);
                    }
                    return dictionary;
                }
                default:
                    throw new InvalidDataException("unknown value tag " + tag);
            }
        }

        static Type ReadElementType(BinaryReader r) {
            byte tag = r.ReadByte();
            if (tag > 0 && tag < Tagged.Length) return Tagged[tag];
            if (tag == TCustom && byCode.TryGetValue(r.ReadByte(), out var entry)) return entry.type;
            return typeof(object);
        }
    }
}

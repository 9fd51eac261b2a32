/*
 * Turns keyed values into a compact byte format and reads them back. Each entry is an optional key
 * byte, an optional TypeInfo tag byte, then the value, and strings, lists and custom payloads
 * carry a 16-bit signed length or count in front. The Serialize overloads append entries to a
 * caller's MemoryStream, and Deserialize walks a whole buffer into a Dictionary<byte, object>
 * keyed by those key bytes. The ConvertSingle* and ConvertList* helpers then copy entries from
 * that dictionary into typed variables or properties. Types outside the built-in set travel as
 * Custom entries through four static maps filled by registType, which has to run before such
 * values are written or read. Multi-byte numbers go through BitConverter, so their byte order
 * follows the machine.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq.Expressions;
using MongoDB.Bson;
using System.Reflection;
using Hope.Common.Model;
using Hope.Common.Code;

namespace Hope.Common.Protocol
{
    /// <summary>
    /// Has only static members, so the registration maps below are shared by every caller in the
    /// process.
    /// </summary>
    public static class HopeProtocol
    {
        /// <summary>
        /// Each member is written to the stream as one byte, numbered from 0 in declaration order:
        /// Byte is 0, Int is 6, String is 14, Custom is 16, CustomArray is 17 and ObjectId is 21.
        /// Inserting or reordering members changes the wire format, so both ends must agree.
        /// </summary>
        public enum TypeInfo : byte
        {
            Byte,
            ByteArray,
            
            Bool,
            BoolArray,

            Short,
            ShortArray,
            
            Int,
            IntArray,

            Long,
            LongArray,

            Float,
            FloatArray,

            Double,
            DoubleArray,

            String,
            StringArray,

            Custom,
            CustomArray,

            /// <summary>
            /// 属性容器
            /// </summary>
            Dict,
            DictArray,

            /// <summary>
            /// 用于发自定义类型
            /// </summary>
            ObjectArray,

            /// <summary>
            /// MongoDB.Bson.ObjectId类型
            /// </summary>
            ObjectId,

            /// <summary>
            /// Vector and BattleUnitId have tags of their own, and Deserialize reads a fixed number
            /// of raw bytes for them instead of going through the length-prefixed Custom path.
            /// </summary>
            Vector,

            BattleUnitId,
        }

        /// <summary>
        /// Members are cast to byte and written as the custom type code after a Custom or
        /// CustomArray tag, numbered from 0 in declaration order: Vector is 0, Gain is 2, Chess is
        /// 7, Spell is 8 and LandRegion is 20.
        /// </summary>
        public enum CustomTypeCodes
        {
            Vector,
            BattleUnitId,            
            Gain,
            BoundingBox,
            IGameDataContract,
            IGameDataContract1,
            PlayerEntity,
            Chess,
            Spell,
            ObjectId,
            SuitEntity,
            CreatureAttribute,
            PropEntity,
            BattleClientInput,
            BattleState,
            MmoClientItem,
            DateTime,
            IntIntItem,
            PropRequirementItem,
            LandVector,
            LandRegion,

            /// <summary>
            /// Other names the client registers under. Each shares the code of the member it is
            /// set to, so no type gets a second code.
            /// </summary>
            ChessItem = Chess,
            BattleGain = Gain,
            BattleSpell = Spell,
            BattleInstruction = BattleClientInput
        }

        /// <summary>
        /// Found by the exact runtime type in Serialize(object), so a subclass of a registered type
        /// is not found unless it is registered itself. Dictionary does not support a write
        /// concurrent with other access, so registration has to finish before these maps are used
        /// from several threads.
        /// </summary>
        public static Dictionary<Type, Func<object, byte[]>> SerializeDic = new Dictionary<Type, Func<object, byte[]>>();
        /// <summary>
        /// Reached only through CustomCodeToType, so a deserializer is used only when an incoming
        /// code maps to its type.
        /// </summary>
        public static Dictionary<Type, Func<byte[], object>> DeserializeDic = new Dictionary<Type, Func<byte[], object>>();
        /// <summary>
        /// Turns the code byte read from the wire back into a type; the first type registered under
        /// a code keeps it.
        /// </summary>
        public static Dictionary<byte, Type> CustomCodeToType = new Dictionary<byte, Type>();
        /// <summary>
        /// Gives the code byte written in front of a Custom payload, or once in front of a
        /// CustomArray.
        /// </summary>
        public static Dictionary<Type, byte> CustomTypeToCode = new Dictionary<Type, byte>();

        public static double totalTime = 0;

        /// <summary>
        /// 注册类型，此项为基础，需要在初始化时调用一次
        /// </summary>
        public static void registType(Type type, byte code, Func<object, byte[]> serializer, Func<byte[], object> deserializer)
        {
            if (!SerializeDic.ContainsKey(type))
            {
                SerializeDic.Add(type, serializer);
            }

            if (!DeserializeDic.ContainsKey(type))
            {
                DeserializeDic.Add(type, deserializer);
            }

            if (!CustomCodeToType.ContainsKey(code))
            {
                CustomCodeToType.Add(code, type);
            }

            if (!CustomTypeToCode.ContainsKey(type))
            {
                CustomTypeToCode.Add(type, code);
            }
        }

        /// <summary>
        /// 简单封装的注册类型，简化重复调用，但是序列化方式使用内置标准序列化
        /// </summary>
        public static void registType<T>(CustomTypeCodes customType)
        {
            // The enum member becomes the code byte, so for example CustomTypeCodes.Spell
            // registers code 8; the delegate pair wraps FastSerializer<T>'s Serialize and
            // Deserialize.
            byte code = (byte)customType;
            Type type = typeof(T);
            Func<object, byte[]> serializer = FastSerializer<T>.Serialize;
            Func<byte[], object> deserializer = FastSerializer<T>.Deserialize;
            registType(type, code, serializer, deserializer);
        }

        /// <summary>
        /// Has the Func&lt;object, byte[]&gt; shape, so it can be passed to registType as the
        /// serializer for ObjectId; it yields the 12-byte ObjectId form.
        /// </summary>
        public static byte[] SerializeObjectId(object objectId)
        {
            return ((ObjectId)objectId).ToByteArray();
        }

        /// <summary>
        /// Matching deserializer shape; the 12 bytes become an ObjectId again.
        /// </summary>
        public static object DeserializeObjectId(byte[] b)
        {
            return new ObjectId(b);
        }

        /// <summary>
        /// Writes the 12 ObjectId bytes with no length prefix; Deserialize reads exactly 12 bytes
        /// after the ObjectId tag.
        /// </summary>
        public static void Serialize(this ObjectId data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            WriteHeader(key, ms, TypeInfo.ObjectId, includeTypeInfo);
            var buffer = data.ToByteArray();
            ms.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// CustomProtocol's bytes are written with no length prefix, and Deserialize reads back
        /// exactly 12 bytes for this tag, so the two sides must agree on that size.
        /// </summary>
        public static void Serialize(this Vector data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            WriteHeader(key, ms, TypeInfo.Vector, includeTypeInfo);
            var buffer = CustomProtocol.SerializeVector(data);
            ms.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Written with no length prefix; Deserialize reads exactly one byte for this tag.
        /// </summary>
        public static void Serialize(this BattleUnitId data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            WriteHeader(key, ms, TypeInfo.BattleUnitId, includeTypeInfo);
            var buffer = CustomProtocol.SerializeBattleUnitId(data);
            ms.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// The code picks the registered type, then a 16-bit length says how many following bytes
        /// belong to it. That slice is copied out and handed to the type's deserializer, and index
        /// ends just past the payload, ready for the next entry. Used once for a Custom entry and
        /// once per element of a CustomArray, where the code comes from the array header. An
        /// unregistered code yields null.
        /// </summary>
        static object ReadCustomObject(byte[] dst, ref int index, byte custom_type = 0)
        {
            Type type;
            if (!CustomCodeToType.TryGetValue(custom_type, out type))
            {
                return null;
            }
            short customsize = ReadShort(dst, ref index);
            byte[] buffer = new byte[customsize];
            Buffer.BlockCopy(dst, index, buffer, 0, customsize);
            index += customsize;
            Func<byte[], object> deserializer = DeserializeDic[type];
            var obj = deserializer(buffer);
            return obj;
        }

        #region private utils

        /// <summary>
        /// The Read* helpers read at index and then advance it by the width of the value (1, 2, 4
        /// or 8 bytes), so reads must happen in the same order as the writes. A read that runs past
        /// the end of dst throws.
        /// </summary>
        static float ReadFloat(byte[] dst, ref int index)
        {
            var result = BitConverter.ToSingle(dst, index);
            index += 4;
            return result;
        }

        static int ReadInt(byte[] dst, ref int index)
        {
            var result = BitConverter.ToInt32(dst, index);
            index += 4;
            return result;
        }

        static byte ReadByte(byte[] dst, ref int index)
        {
            var result = dst[index];
            ++index;
            return result;
        }

        /// <summary>
        /// Any nonzero byte reads as true; the writers in this class emit only 1 or 0.
        /// </summary>
        static bool ReadBool(byte[] dst, ref int index)
        {
            var result = BitConverter.ToBoolean(dst, index);
            ++index;
            return result;
        }

        static short ReadShort(byte[] dst, ref int index)
        {
            var result = BitConverter.ToInt16(dst, index);
            index += 2;
            return result;
        }

        static long ReadLong(byte[] dst, ref int index)
        {
            var result = BitConverter.ToInt64(dst, index);
            index += 8;
            return result;
        }

        static double ReadDouble(byte[] dst, ref int index)
        {
            var result = BitConverter.ToDouble(dst, index);
            index += 8;
            return result;
        }

        /// <summary>
        /// Layout is a 16-bit length followed by that many UTF-8 bytes. For example 02 00 61 62
        /// gives "ab" and moves index on by 4. A length of 0 gives "", which is how empty elements
        /// of a StringArray come back.
        /// </summary>
        static string ReadString(byte[] dst, ref int index)
        {
            var size = ReadShort(dst, ref index);
            var result = new byte[size];
            Buffer.BlockCopy(dst, index, result, 0, size);
            string str = System.Text.Encoding.UTF8.GetString(result, 0, result.Length);
            index += size;
            return str;
        }

        /// <summary>
        /// For key 3 and value 5 on a little-endian machine, the entry is 03 06 05 00 00 00: key,
        /// TypeInfo.Int, then four value bytes.
        /// </summary>
        public static void Serialize(this int data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            WriteHeader(key, ms, TypeInfo.Int, includeTypeInfo);
            var buffer = BitConverter.GetBytes(data);
            ms.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Not an extension method, unlike the scalar overloads. A null or empty list writes
        /// nothing, not even its key, so the receiver finds the key absent rather than an empty
        /// list, and ConvertList leaves its target as it was. For [1, 2] under key 2 the bytes are
        /// 02 07 02 00 01 00 00 00 02 00 00 00.
        /// </summary>
        public static void Serialize(List<int> data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (data == null || data.Count <= 0) return;
            WriteHeader(key, ms, TypeInfo.IntArray, includeTypeInfo);
            WriteListSize(data.Count, ms);
            foreach (var v in data)
            {
                var buffer = BitConverter.GetBytes(v);
                ms.Write(buffer, 0, buffer.Length);
            }
        }

        public static void Serialize(this byte data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            WriteHeader(key, ms, TypeInfo.Byte, includeTypeInfo);
            ms.WriteByte(data);
        }

        /// <summary>
        /// Each element is exactly one byte, so the list is copied into a single array and written
        /// in one call after the count.
        /// </summary>
        public static void Serialize(List<byte> data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (data == null || data.Count <= 0) return;
            WriteHeader(key, ms, TypeInfo.ByteArray, includeTypeInfo);
            WriteListSize(data.Count, ms);
            byte[] buffer = new byte[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                buffer[i] = data[i];
            }
            ms.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Takes one byte, 1 for true and 0 for false, which ReadBool turns back into a bool.
        /// </summary>
        public static void Serialize(this bool data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            WriteHeader(key, ms, TypeInfo.Bool, includeTypeInfo);
            ms.WriteByte(data ? Convert.ToByte(1) : Convert.ToByte(0));
        }

        /// <summary>
        /// BitConverter.GetBytes(bool) returns a single byte, so each element takes one byte,
        /// matching ReadBool on the reading side.
        /// </summary>
        public static void Serialize(List<bool> data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (data == null || data.Count <= 0) return;
            WriteHeader(key, ms, TypeInfo.BoolArray, includeTypeInfo);
            WriteListSize(data.Count, ms);
            foreach (var v in data)
            {
                var buffer = BitConverter.GetBytes(v);
                ms.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// The value takes 2 bytes after the header.
        /// </summary>
        public static void Serialize(this short data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            WriteHeader(key, ms, TypeInfo.Short, includeTypeInfo);
            var buffer = BitConverter.GetBytes(data);
            ms.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Layout is the header, a 16-bit count, then 2 bytes per element.
        /// </summary>
        public static void Serialize(List<short> data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (data == null || data.Count <= 0) return;
            WriteHeader(key, ms, TypeInfo.ShortArray, includeTypeInfo);
            WriteListSize(data.Count, ms);
            foreach (var v in data)
            {
                var buffer = BitConverter.GetBytes(v);
                ms.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// The value takes 8 bytes after the header.
        /// </summary>
        public static void Serialize(this double data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            WriteHeader(key, ms, TypeInfo.Double, includeTypeInfo);
            var buffer = BitConverter.GetBytes(data);
            ms.Write(buffer, 0, buffer.Length);
        }

        public static void Serialize(List<double> data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (data == null || data.Count <= 0) return;
            WriteHeader(key, ms, TypeInfo.DoubleArray, includeTypeInfo);
            WriteListSize(data.Count, ms);
            foreach (var v in data)
            {
                var buffer = BitConverter.GetBytes(v);
                ms.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// The value takes 4 bytes after the header.
        /// </summary>
        public static void Serialize(this float data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            WriteHeader(key, ms, TypeInfo.Float, includeTypeInfo);
            var buffer = BitConverter.GetBytes(data);
            ms.Write(buffer, 0, buffer.Length);
        }

        public static void Serialize(List<float> data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (data == null || data.Count <= 0) return;
            WriteHeader(key, ms, TypeInfo.FloatArray, includeTypeInfo);
            WriteListSize(data.Count, ms);
            foreach (var v in data)
            {
                var buffer = BitConverter.GetBytes(v);
                ms.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// The value takes 8 bytes after the header.
        /// </summary>
        public static void Serialize(this long data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            WriteHeader(key, ms, TypeInfo.Long, includeTypeInfo);
            var buffer = BitConverter.GetBytes(data);
            ms.Write(buffer, 0, buffer.Length);
        }

        public static void Serialize(List<long> data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (data == null || data.Count <= 0) return;
            WriteHeader(key, ms, TypeInfo.LongArray, includeTypeInfo);
            WriteListSize(data.Count, ms);
            foreach (var v in data)
            {
                var buffer = BitConverter.GetBytes(v);
                ms.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// A null or empty string writes nothing, key included. The length counts UTF-8 bytes, not
        /// characters, so "é" is stored with length 2, and it is held in a signed 16-bit field,
        /// which goes up to 32767. For key 1 and "ab" the bytes are 01 0E 02 00 61 62.
        /// </summary>
        public static void Serialize(this string data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (string.IsNullOrEmpty(data)) return;
            WriteHeader(key, ms, TypeInfo.String, includeTypeInfo);
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(data);
            short size = (short)buffer.Length;
            var sizeBuffer = BitConverter.GetBytes(size);
            ms.Write(sizeBuffer, 0, sizeBuffer.Length);
            ms.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Elements go through the string overload with key 0 and no tag, leaving only length and
        /// bytes, which is the shape ReadString expects for each element.
        /// </summary>
        public static void Serialize(List<string> data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (data == null || data.Count <= 0) return;
            WriteHeader(key, ms, TypeInfo.StringArray, includeTypeInfo);
            WriteListSize(data.Count, ms);
            foreach (var v in data)
            {
                // A null or empty element becomes a zero length with no bytes, so the element
                // count is kept and the element comes back as "".
                if (string.IsNullOrEmpty(v))
                {
                    WriteListSize(0, ms);
                    continue;
                }
                Serialize(v, 0, ms, false);
            }
        }

        /// <summary>
        /// Dispatches on the exact runtime type, so a boxed scalar goes to its typed overload. Any
        /// other type, boxed float or a List included, falls through to the registered custom
        /// serializers. Nothing is written for null, or for a type that lacks either a serializer
        /// or a code.
        /// </summary>
        public static void Serialize(this object data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (data == null) return;
            Type type = data.GetType();
            if (type == typeof(int))
            {
                Serialize((int)data, key, ms, includeTypeInfo);
            }
            else if (type == typeof(ObjectId))
            {
                Serialize((MongoDB.Bson.ObjectId)data, key, ms, includeTypeInfo);
            }
            else if (type == typeof(bool))
            {
                Serialize((bool)data, key, ms, includeTypeInfo);
            }
            else if (type == typeof(byte))
            {
                Serialize((byte)data, key, ms, includeTypeInfo);
            }
            else if (type == typeof(short))
            {
                Serialize((short)data, key, ms, includeTypeInfo);
            }
            else if (type == typeof(long))
            {
                Serialize((long)data, key, ms, includeTypeInfo);
            }
            else if (type == typeof(double))
            {
                Serialize((double)data, key, ms, includeTypeInfo);
            }
            else if (type == typeof(string))
            {
                Serialize((string)data, key, ms, includeTypeInfo);
            }
            else
            {
                Func<object, byte[]> serializer;
                if (!SerializeDic.TryGetValue(data.GetType(), out serializer))
                {
                    return;
                }
                byte code;
                if (!CustomTypeToCode.TryGetValue(data.GetType(), out code))
                {
                    return;
                }
                // With type info, a Custom entry is the key, tag 16, the code byte, a 16-bit
                // payload length and the payload. For example, code 7 with a 3-byte payload under
                // key 4 gives 04 10 07 03 00 followed by the 3 bytes.
                WriteHeader(key, ms, TypeInfo.Custom, includeTypeInfo);

                byte[] writeBuffer = serializer(data);
                short writeBufferLength = (short)writeBuffer.Length;
                var writeBufferLengthBuffer = BitConverter.GetBytes(writeBufferLength);
                // Without type info the code byte is left out as well, leaving just length and
                // payload. This is the element shape inside a CustomArray, whose header carries
                // the code once.
                if (includeTypeInfo)
                {
                    ms.WriteByte(code);
                    ms.Write(writeBufferLengthBuffer, 0, writeBufferLengthBuffer.Length);
                    ms.Write(writeBuffer, 0, writeBuffer.Length);
                }
                else
                {
                    ms.Write(writeBufferLengthBuffer, 0, writeBufferLengthBuffer.Length);
                    ms.Write(writeBuffer, 0, writeBuffer.Length);
                }
            }
        }

        /// <summary>
        /// Layout is the header with tag 17, the code of T, a 16-bit count, then a length and
        /// payload for each element. The indexer throws KeyNotFoundException when T is
        /// unregistered. Each element goes through Serialize(object), so it is looked up by its own
        /// runtime type. Deserialize returns these elements as an object[].
        /// </summary>
        public static void SerializeListCustom<T>(List<T> data, byte key, MemoryStream ms, bool includeTypeInfo = true)
        {
            if (data == null || data.Count <= 0) return;
            WriteHeader(key, ms, TypeInfo.CustomArray, includeTypeInfo);
            ms.WriteByte(CustomTypeToCode[typeof(T)]);
            WriteListSize(data.Count, ms);
            foreach (var v in data)
            {
                Serialize(v, 0, ms, false);
            }
        }

        private static void WriteListSize(int count, MemoryStream ms)
        {
            // The count is truncated to a signed 16-bit value, so only counts up to 32767 fit.
            short size = (short)count;
            var buffer = BitConverter.GetBytes(size);
            ms.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Key 0 writes no key byte, which is the form used for array elements that sit inside an
        /// already keyed entry; Deserialize reads a key byte for every top-level entry.
        /// </summary>
        private static void WriteHeader(byte key, MemoryStream ms, TypeInfo typeInfo, bool includeTypeInfo = true)
        {
            if (key > 0)
                ms.WriteByte(key);
            if (includeTypeInfo)
            {
                ms.WriteByte((byte)typeInfo);
            }
        }
        #endregion

        /// <summary>
        /// The cast is an unbox, so the boxed type must match TargetT exactly; a boxed short does
        /// not become an int. On a mismatch the exception is printed and prop keeps its old value.
        /// A missing key also leaves prop unchanged, which is how an omitted null or empty list or
        /// string looks here.
        /// </summary>
        public static void ConvertSingle<TargetT>(Dictionary<byte, object> dic, byte code, ref TargetT prop)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                try
                {
                    prop = (TargetT)value;
                }
                catch(Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Same lookup without a try, so a wrong boxed type throws InvalidCastException to the
        /// caller. For example, a Byte entry is stored as a boxed byte and fails here.
        /// </summary>
        public static void ConvertSingleInt(Dictionary<byte, object> dic, byte code, ref int targetObj)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                targetObj = (int)value;
            }
        }

        /// <summary>
        /// Works only for entries stored as a boxed byte, such as the Byte tag; an Int entry throws
        /// InvalidCastException.
        /// </summary>
        public static void ConvertSingleByte(Dictionary<byte, object> dic, byte code, ref byte targetObj)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                targetObj = (byte)value;
            }
        }

        /// <summary>
        /// The stored value is an ObjectId when it came from the ObjectId tag, or from a Custom
        /// entry whose registered deserializer returns one.
        /// </summary>
        public static void ConvertSingleObjectId(Dictionary<byte, object> dic, byte code, ref ObjectId targetObj)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                targetObj = (ObjectId)value;
            }
        }

        /// <summary>
        /// Expects the object produced by CustomProtocol.DeserializeVector for the Vector tag; any
        /// other stored type throws.
        /// </summary>
        public static void ConvertSingleVector(Dictionary<byte, object> dic, byte code, ref Vector targetObj)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                targetObj = (Vector)value;
            }
        }
        
        /// <summary>
        /// Unboxing to an enum succeeds when the boxed value is that enum or its underlying
        /// integral type; otherwise InvalidCastException reaches the caller.
        /// </summary>
        public static void ConvertSingleTableOperationCode(Dictionary<byte, object> dic, byte code, ref TableOperationCode targetObj)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                targetObj = (TableOperationCode)value;
            }
        }

        public static void ConvertSingleTableTypeCode(Dictionary<byte, object> dic, byte code, ref TableTypeCode targetObj)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                targetObj = (TableTypeCode)value;
            }
        }

        public static void ConvertSingleMmoTypeCode(Dictionary<byte, object> dic, byte code, ref MmoTypeCode targetObj)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                targetObj = (MmoTypeCode)value;
            }
        }

        /// <summary>
        /// Behaves exactly like ConvertSingleMmoTypeCode: the target is an MmoTypeCode and a
        /// mismatched boxed type throws.
        /// </summary>
        public static void ConvertSingleEnum(Dictionary<byte, object> dic, byte code, ref MmoTypeCode targetObj)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                targetObj = (MmoTypeCode)value;
            }
        }

        /// <summary>
        /// Reflection form of ConvertSingle: the value is set on instance through property. A
        /// failing cast, or a failing SetValue such as a wrong property type, is printed and
        /// swallowed.
        /// </summary>
        public static void ConvertSingleTest<TargetT>(Dictionary<byte, object> dic, byte code, object instance, PropertyInfo property)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                try
                {
                    property.SetValue(instance, (TargetT)value);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Builds a fresh List&lt;T&gt; on each call and assigns it through reflection, so the
        /// property type must accept a List&lt;T&gt;. The stored value must implement IList, which
        /// both the List&lt;X&gt; from array tags and the object[] from CustomArray do. Element
        /// casts have no try, so failures reach the caller.
        /// </summary>
        public static void ConvertListTest<T>(Dictionary<byte, object> dic, byte code, object instance, PropertyInfo property)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                if (value == null) return;
                var targetList = new List<T>();
                foreach (object t in (System.Collections.IList)value)
                {
                    targetList.Add((T)t);
                }

                property.SetValue(instance, targetList);
            }
        }

        /// <summary>
        /// Builds an expression-tree loop that runs loopContent once per element, with loopVar set
        /// to the element each time. collection must be typed so that
        /// IEnumerable&lt;T&gt;.GetEnumerator applies, with T being loopVar.Type. loopVar is
        /// declared inside the loop body's block, so loopContent may refer to it.
        /// </summary>
        public static Expression ForEach(Expression collection, ParameterExpression loopVar, Expression loopContent)
        {
            //Assign Result to loopVar;
            //forEach();就是遍历一个集合，然后对这个集合里面的元素使用指定的名为loopContent的LambdaExpresson.
            //生成s=>Console.WriteLine(s)这个lambdaExpression作为模板，即loopContent。
            //遍历的目标集合collection是["a","b","c"].

            //获取参数列表中s的类型,这里是string，即typeof(string);
            Type elementType = loopVar.Type;//typeof(string)

            //获取类型IEnumerable<string>,下面会用到IEnumerable<string>里的一些方法
            Type IEnumerableType = typeof(IEnumerable<>).MakeGenericType(elementType);//IEnumerable<string>

            //获取类型IEnumerator<string>
            Type IEnumeratorType = typeof(IEnumerator<>).MakeGenericType(elementType);//IEnumerator<string>

            //声明变量,命名为enumerator，类型为IEunmerator<string>类型。
            var enumeratorVar = Expression.Variable(IEnumeratorType, "enumerator");

            //组合一个Lambda表达式(lambdaExpression)作为目标集合的GetEnumerator方法。【将{"a","b","c"}=>Current.GetEnumerator();】
            var GetEnumeratorCall = Expression.Call(collection, IEnumerableType.GetMethod("GetEnumerator"));

            //对变量enumerator赋值【即将{"a","b","c"}=>"a".GetEnumerator()】也就是说这里的enumerator会是一个IEnumerator的对象了。
            //注:这个地方的enumeratorVar就是下面将要生成的BlockExpression的parameterExpressions里的Variable。
            var enumeratorAssign = Expression.Assign(enumeratorVar, GetEnumeratorCall);

            //组合一个Lambda表达式作为IEnumerator的MoveNext方法。【即{"a","b","c"}=>"a".GetEnumerator().MoveNext();←这样的，方法是返回bool类型的。】
            //为下面的Exression.Equal方法服务
            var MoveNextCall = Expression.Call(enumeratorVar, typeof(IEnumerator).GetMethod("MoveNext"));

            //声明一个LabelTarget,命名为“LoopBreak”。用Expression.Loop方法时需要用到。
            var breakLabel = Expression.Label("LoopBreak");

            //组合Expression.Loop方法中要做的事。将之赋值给loop;
            var loop = Expression.Block(new[] { enumeratorVar },
                               enumeratorAssign,
                               Expression.Loop(
                                   Expression.IfThenElse(
                                        Expression.Equal(MoveNextCall, Expression.Constant(true)),
                                      Expression.Block(new[] { loopVar },//这句的意思就是给参数列表中的loopVar变量赋值，也就是给参数列表中的s赋值  
                                           Expression.Assign(loopVar, Expression.Property(enumeratorVar, "Current")),
                                           loopContent
                                       ),
                                      Expression.Break(breakLabel)//如果目标集合MoveNext()不为"true",即目标集合中循环完最后一个元素时要做的事：Expression.Break(breakLabel)
                                   ),
                               breakLabel)
                                );
            // The returned block yields no value; the caller embeds it in a larger tree, for
            // example a lambda body, before compiling.
            return loop;
        }

        /// <summary>
        /// When prop is already a list, it is cleared and refilled in place, so other references to
        /// the same list see the new contents; when prop is null, a new List&lt;T&gt; is created. A
        /// null stored value leaves prop untouched. Element casts are unboxes with no try, so for
        /// an IntArray entry [1, 2] only T = int works, giving [1, 2].
        /// </summary>
        public static void ConvertList<T>(Dictionary<byte, object> dic, byte code, ref IList<T> prop)
        {
            object value;
            if (dic.TryGetValue(code, out value))
            {
                if (value == null) return;
                if(prop == null)
                {
                    prop = new List<T>();
                }
                prop.Clear();
                foreach (object t in (System.Collections.IList)value)
                {
                    prop.Add((T)t);
                }
            }
        }

        /// <summary>
        /// Concatenates the parts in argument order into one new array, for example [1, 2] and [3]
        /// give [1, 2, 3]. A null part throws NullReferenceException at b.Length.
        /// </summary>
        public static byte[] MergeByteArray(params byte[][] blist)
        {
            int index = 0;
            int totalLength = 0;
            foreach (var b in blist)
            {
                totalLength += b.Length;
            }
            byte[] rs = new byte[totalLength];
            foreach (var b in blist)
            {
                Buffer.BlockCopy(b, 0, rs, index, b.Length);
                index += b.Length;
            }
            return rs;
        }

        /// <summary>
        /// Replaces ms with a new 6-byte array: key, TypeInfo.Int, then four value bytes, whatever
        /// key or includeTypeInfo is. Key 3 and value 5 give 03 06 05 00 00 00, the same bytes the
        /// stream overload writes for an int.
        /// </summary>
        public static void SerializeInt(this int data, byte key, ref byte[] ms, bool includeTypeInfo = true)
        {
            var buffer = BitConverter.GetBytes(data);
            byte[] wrapper = new byte[2];
            wrapper[0] = key;
            wrapper[1] = (byte)TypeInfo.Int;
            ms = MergeByteArray(wrapper, buffer);
        }

        /// <summary>
        /// The byte is written as an Int entry: widened to short, it fills bytes 2 and 3 while
        /// bytes 4 and 5 stay 0, so ReadInt returns the same number. For example, data 200 under
        /// key 1 gives 01 06 C8 00 00 00, which deserializes as int 200, not as a byte.
        /// </summary>
        public static void SerializeByte(this byte data, byte key, ref byte[] ms, bool includeTypeInfo = true)
        {
            var valueBuffer = BitConverter.GetBytes((short)data);
            ms = new byte[6];
            ms[0] = key;
            ms[1] = (byte)TypeInfo.Int;
            Buffer.BlockCopy(valueBuffer, 0, ms, 2, valueBuffer.Length);            
        }

        /// <summary>
        /// Reads entries until the buffer ends, each one being a key byte, a tag byte and then the
        /// value, and adds them to dic. Scalars are stored boxed, array tags as List&lt;T&gt;,
        /// CustomArray as object[], and Custom as whatever the registered deserializer returns.
        /// dic.Add throws ArgumentException when a key is already present, whether it repeats in
        /// data or dic came in with it.
        /// </summary>
        public static void Deserialize(byte[] data, Dictionary<byte, object> dic)
        {
            int index = 0;
            // Shared by every array case; each case sets it from the count that follows its tag.
            short arraySize = 0;
            while (index < data.Length)
            {
                var key = ReadByte(data, ref index);
                var type = (TypeInfo)ReadByte(data, ref index);
                switch (type)
                {
                    case TypeInfo.Byte:
                        // Stored as a boxed byte, so ConvertSingleByte reads it and
                        // ConvertSingleInt does not.
                        dic.Add(key, ReadByte(data, ref index));
                        break;
                    case TypeInfo.ByteArray:
                        arraySize = ReadShort(data, ref index);
                        var bList = new List<byte>();
                        for (var i = 0; i < arraySize; i++)
                        {
                            bList.Add(ReadByte(data, ref index));
                        }
                        dic.Add(key, bList);
                        break;
                    case TypeInfo.Bool:
                        dic.Add(key, ReadBool(data, ref index));
                        break;
                    case TypeInfo.BoolArray:
                        arraySize = ReadShort(data, ref index);
                        var boolList = new List<bool>();
                        for (var i = 0; i < arraySize; i++)
                        {
                            boolList.Add(ReadBool(data, ref index));
                        }
                        dic.Add(key, boolList);
                        break;
                    case TypeInfo.Short:
                        dic.Add(key, ReadShort(data, ref index));
                        break;
                    case TypeInfo.ShortArray:
                        arraySize = ReadShort(data, ref index);
                        var shortList = new List<short>();
                        for (var i = 0; i < arraySize; i++)
                        {
                            shortList.Add(ReadShort(data, ref index));
                        }
                        dic.Add(key, shortList);
                        break;
                    case TypeInfo.Int:
                        dic.Add(key, ReadInt(data, ref index));
                        break;
                    case TypeInfo.IntArray:
                        arraySize = ReadShort(data, ref index);
                        var intList = new List<int>();
                        for (var i = 0; i < arraySize; i++)
                        {
                            intList.Add(ReadInt(data, ref index));
                        }
                        dic.Add(key, intList);
                        break;
                    case TypeInfo.Long:
                        dic.Add(key, ReadLong(data, ref index));
                        break;
                    case TypeInfo.LongArray:
                        arraySize = ReadShort(data, ref index);
                        var longList = new List<long>();
                        for (var i = 0; i < arraySize; i++)
                        {
                            longList.Add(ReadLong(data, ref index));
                        }
                        dic.Add(key, longList);
                        break;
                    case TypeInfo.Float:
                        dic.Add(key, ReadFloat(data, ref index));
                        break;
                    case TypeInfo.FloatArray:
                        arraySize = ReadShort(data, ref index);
                        var floatList = new List<float>();
                        for (var i = 0; i < arraySize; i++)
                        {
                            floatList.Add(ReadFloat(data, ref index));
                        }
                        dic.Add(key, floatList);
                        break;
                    case TypeInfo.Double:
                        dic.Add(key, ReadDouble(data, ref index));
                        break;
                    case TypeInfo.DoubleArray:
                        arraySize = ReadShort(data, ref index);
                        var doubleList = new List<double>();
                        for (var i = 0; i < arraySize; i++)
                        {
                            doubleList.Add(ReadDouble(data, ref index));
                        }
                        dic.Add(key, doubleList);
                        break;
                    case TypeInfo.String:
                        dic.Add(key, ReadString(data, ref index));
                        break;
                    case TypeInfo.StringArray:
                        arraySize = ReadShort(data, ref index);
                        var stringList = new List<string>();
                        for (var i = 0; i < arraySize; i++)
                        {
                            stringList.Add(ReadString(data, ref index));
                        }
                        dic.Add(key, stringList);
                        break;
                    case TypeInfo.Custom:
                        // Arguments are evaluated left to right, so ReadByte moves index past the
                        // code byte before ReadCustomObject starts at the length field.
                        dic.Add(key, ReadCustomObject(data, ref index, ReadByte(data, ref index)));
                        break;
                    case TypeInfo.CustomArray:
                        // The code appears once for the whole array, and each element carries only
                        // its length and payload.
                        byte customtype = ReadByte(data, ref index);
                        arraySize = ReadShort(data, ref index);
                        var objectList = new List<object>();
                        for (var i = 0; i < arraySize; i++)
                        {
                            objectList.Add(ReadCustomObject(data, ref index, customtype));
                        }
                        // Stored as object[] rather than a List; the IList casts in ConvertList
                        // and ConvertListTest accept either.
                        dic.Add(key, objectList.ToArray());
                        break;
                    case TypeInfo.Dict:
                        break;
                    case TypeInfo.DictArray:
                        break;
                    case TypeInfo.ObjectId:
                        // An ObjectId takes a fixed 12 bytes with no length prefix.
                        byte[] bobjectid = new byte[12];
                        Buffer.BlockCopy(data, index, bobjectid, 0, bobjectid.Length);
                        index += 12;
                        dic.Add(key, new ObjectId(bobjectid));
                        break;
                    case TypeInfo.Vector:
                        // A Vector payload is taken as a fixed 12 bytes and handed to
                        // CustomProtocol.
                        byte[] bvector = new byte[12];
                        Buffer.BlockCopy(data, index, bvector, 0, bvector.Length);
                        index += 12;
                        dic.Add(key, CustomProtocol.DeserializeVector(bvector));
                        break;
                    case TypeInfo.BattleUnitId:
                        // A BattleUnitId payload is exactly one byte.
                        byte[] bbattleunitid = new byte[1];
                        Buffer.BlockCopy(data, index, bbattleunitid, 0, 1);
                        index += 1;
                        dic.Add(key, CustomProtocol.DeserializeBattleUnitId(bbattleunitid));
                        break;
                }
            }
        }
    }
}

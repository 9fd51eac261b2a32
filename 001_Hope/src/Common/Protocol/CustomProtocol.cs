/*
 * Converts model values to fixed-length byte arrays and back, with one Serialize/Deserialize pair
 * per type sharing a byte layout. Floats pass through SerializeFloat and DeserializeFloat, which
 * force big-endian order on any host. Integer fields use BitConverter in the host's own order.
 * DateTime becomes a 32-bit count of seconds from StartTime, and BattleUnitId packs into the one
 * byte that BattleUnitId.ToByte and FromByte use. Each deserializer reads fixed offsets, so its
 * input must be at least as long as the matching serializer's output.
 */
using Hope.Client.Common;
using Hope.Common.Model;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Hope.Common.Protocol
{
    public static class CustomProtocol
    {
        /// <summary>
        /// Serves as the reference point for SerializeDateTime and DeserializeDateTime and is
        /// computed once, when the class initializes. Each machine decodes against its own
        /// StartTime, so the zone offset in effect there shapes the result.
        /// </summary>
        public static DateTime StartTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

        public static byte[] SerializeDataContract(object x)
        {
            return null;
        }

        public static object DeserializeDataContract(byte[] data)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryFormatter formatter = new BinaryFormatter(); 
            memoryStream.Write(data, 0, data.Length);
            memoryStream.Position = 0;
            object obj = formatter.Deserialize(memoryStream);
            return obj;
        }

        /// <summary>
        /// Copies the float's four in-memory bytes into dst at offset. On little-endian hosts it
        /// then swaps them end for end, so memory bytes b0 b1 b2 b3 land as b3 b2 b1 b0 and the
        /// written form is big-endian.
        /// </summary>
        static void SerializeFloat(float x, byte[] dst, int offset)
        {
            float[] buf = new float[1] { x };
            Buffer.BlockCopy(buf, 0, dst, offset, 4);
            if (BitConverter.IsLittleEndian)
            {
                byte t1 = dst[0 + offset], t2 = dst[1 + offset];
                dst[0 + offset] = dst[3 + offset];
                dst[1 + offset] = dst[2 + offset];
                dst[2 + offset] = t2;
                dst[3 + offset] = t1;
            }
        }

        /// <summary>
        /// Reverses SerializeFloat. On little-endian hosts it builds a reversed four-byte copy
        /// before calling BitConverter.ToSingle; otherwise it reads in place.
        /// </summary>
        static float DeserializeFloat(byte[] data, int offset)
        {
            if (BitConverter.IsLittleEndian)
            {
                return BitConverter.ToSingle(new byte[4] { data[3 + offset], data[2 + offset], data[1 + offset], data[0 + offset] }, 0);
            }
            else
            {
                return BitConverter.ToSingle(data, offset);
            }
        }

        /// <summary>
        /// Writes twelve bytes: X at 0, Y at 4 and Z at 8, each big-endian.
        /// </summary>
        public static byte[] SerializeVector(object x) // Hope.Common.Model.Vector 
        {
            var m = (Vector)x;
            var r = new byte[12];
            SerializeFloat(m.X, r, 0);
            SerializeFloat(m.Y, r, 4);
            SerializeFloat(m.Z, r, 8);
            return r;
        }

        /// <summary>
        /// Packs Camp*100 + Row*10 + Order from the enums' raw values into one byte. For example,
        /// raw values 2, 1 and 5 give 215. Sums above 255 wrap when cast to byte.
        /// </summary>
        public static byte[] SerializeBattleUnitId(object x)
        {
            var m = (BattleUnitId)x;
            var value = (byte)((byte)m.Camp * 100 + (byte)m.Row * 10 + (byte)m.Order);
            var r = new byte[1] { value };
            return r;
        }

        /// <summary>
        /// Decodes with fixed thresholds rather than the enum values. Above 200 selects 蓝方 and
        /// subtracts 200; otherwise it picks 红方 and subtracts 100. A remainder above 20 selects 后排
        /// and subtracts 20; otherwise it picks 前排 and subtracts 10. Tracing 215 gives 蓝方,
        /// remainder 15, 前排, order 5. Tracing 123 gives 红方, remainder 23, 后排, order 3.
        /// </summary>
        public static object DeserializeBattleUnitId(byte[] data)
        {
            var value = data[0];
            BattleCamp camp;
            BattleRow row;
            BattleUnitOrder order;
            if (value > 200)
            {
                camp = BattleCamp.蓝方;
                if (value - 200 > 20)
                {
                    row = BattleRow.后排;
                    order = (BattleUnitOrder)(byte)(value - 200 - 20);
                }
                else
                {
                    row = BattleRow.前排;
                    order = (BattleUnitOrder)(byte)(value - 200 - 10);
                }
            }
            else
            {
                camp = BattleCamp.红方;
                if (value - 100 > 20)
                {
                    row = BattleRow.后排;
                    order = (BattleUnitOrder)(byte)(value - 100 - 20);
                }
                else
                {
                    row = BattleRow.前排;
                    order = (BattleUnitOrder)(byte)(value - 100 - 10);
                }
            }
            return new BattleUnitId(camp, row, order);
        }

        /// <summary>
        /// Writes five bytes: Id at 0, then V as four bytes in host byte order, unlike the
        /// big-endian floats.
        /// </summary>
        public static byte[] SerializeGain(object x) //Hope.Common.Model.IntItem
        {
            var m = (IntItem)x;
            var value = new byte[5];
            var buffer1 = BitConverter.GetBytes(m.V);
            value[0] = m.Id;
            Buffer.BlockCopy(buffer1, 0, value, 1, 4);
            return value;
        }

        /// <summary>
        /// Reads Id from byte 0 and a host-order Int32 from bytes 1–4.
        /// </summary>
        public static object DeserializeGain(byte[] data)
        {
            var m = new IntItem
            {
                Id = data[0],
                V = BitConverter.ToInt32(data, 1)
            };
            return m;
        }

        /// <summary>
        /// Writes two bytes, Id then V, copied straight from the ByteItem.
        /// </summary>
        public static byte[] SerializeSpell(object x) //Hope.Common.Model.ByteItem
        {
            var m = (ByteItem)x;
            var value = new byte[2];
            value[0] = m.Id;
            value[1] = m.V;
            return value;
        }

        public static object DeserializeSpell(byte[] data)
        {
            var m = new ByteItem
            {
                Id = data[0],
                V = data[1]
            };
            return m;
        }



        /// <summary>
        /// Writes two bytes, RegionX then RegionY. DeserializeLandRegion passes them back to the
        /// LandRegion constructor in the same order.
        /// </summary>
        public static byte[] SerializeLandRegion(object x) //Hope.Common.Model.LandRegion
        {
            var m = (LandRegion)x;
            var value = new byte[2];
            value[0] = m.RegionX;
            value[1] = m.RegionY;
            return value;
        }

        public static object DeserializeLandRegion(byte[] data)
        {
            var m = new LandRegion(data[0], data[1]);
            return m;
        }

        /// <summary>
        /// Writes ten bytes in host byte order: PropTypeId in 0–1, RequirementAmount in 2–5 and
        /// RealAmount in 6–9. Only the first two bytes of PropTypeId's buffer are copied, matching
        /// the Int16 read on the way back.
        /// </summary>
        public static byte[] SerializePropRequirementItem(object x) //Hope.Common.Model.PropRequirementItem
        {
            var m = (PropRequirementItem)x;
            var value = new byte[10];
            var buffer1 = BitConverter.GetBytes(m.PropTypeId);
            var buffer2 = BitConverter.GetBytes(m.RequirementAmount);
            var buffer3 = BitConverter.GetBytes(m.RealAmount);
            Buffer.BlockCopy(buffer1, 0, value, 0, 2);
            Buffer.BlockCopy(buffer2, 0, value, 2, 4);
            Buffer.BlockCopy(buffer3, 0, value, 6, 4);
            return value;
        }

        public static object DeserializePropRequirementItem(byte[] data)
        {
            var m = new PropRequirementItem
            {
                PropTypeId = BitConverter.ToInt16(data, 0),
                RequirementAmount = BitConverter.ToInt32(data, 2),
                RealAmount = BitConverter.ToInt32(data, 6),
            };
            return m;
        }

        /// <summary>
        /// Writes four bytes: X in 0–1 and Y in 2–3, each taken from the first two bytes of
        /// BitConverter output. DeserializeLandVector reads both back as Int16.
        /// </summary>
        public static byte[] SerializeLandVector(object x) //Hope.Common.Model.LandVector
        {
            var m = (LandVector)x;
            var value = new byte[4];
            var bx = BitConverter.GetBytes(m.X);
            var by = BitConverter.GetBytes(m.Y);
            Buffer.BlockCopy(bx, 0, value, 0, 2);
            Buffer.BlockCopy(by, 0, value, 2, 2);
            return value;
        }

        public static object DeserializeLandVector(byte[] data)
        {
            return new LandVector(BitConverter.ToInt16(data, 0), BitConverter.ToInt16(data, 2));
        }

        /// <summary>
        /// Writes eight bytes in host byte order: Id in 0–3 and V in 4–7.
        /// </summary>
        public static byte[] SerializeIntInt(object x) //Hope.Common.Model.IntIntItem
        {
            var m = (IntIntItem)x;
            var value = new byte[8];
            var bx = BitConverter.GetBytes(m.Id);
            var by = BitConverter.GetBytes(m.V);
            Buffer.BlockCopy(bx, 0, value, 0, 4);
            Buffer.BlockCopy(by, 0, value, 4, 4);
            return value;
        }

        public static object DeserializeIntInt(byte[] data)
        {
            var m = new IntIntItem
            {
                Id = BitConverter.ToInt32(data, 0),
                V = BitConverter.ToInt32(data, 4),
            };
            return m;
        }

        /// <summary>
        /// Stores whole seconds since StartTime as a host-order Int32 and drops the fraction. So
        /// StartTime plus 90.7 s encodes as 90 and decodes as StartTime plus 90 s.
        /// </summary>
        public static byte[] SerializeDateTime(object x) //System.DateTime
        {
            var m = (DateTime)x;
            var d = (int)(m - StartTime).TotalSeconds;
            var value = new byte[4];
            var buffer1 = BitConverter.GetBytes(d);
            Buffer.BlockCopy(buffer1, 0, value, 0, 4);
            return value;
        }

        public static object DeserializeDateTime(byte[] data)
        {
            var d = BitConverter.ToInt32(data, 0);
            var m = StartTime.AddSeconds(d);
            return m;
        }

        /// <summary>
        /// Reads three big-endian floats at offsets 0, 4 and 8, mirroring SerializeVector.
        /// </summary>
        public static object DeserializeVector(byte[] data) //Hope.Common.Model.Vector
        {
            return new Vector(DeserializeFloat(data, 0), DeserializeFloat(data, 4), DeserializeFloat(data, 8));
        }

        /// <summary>
        /// Writes twenty-four bytes, all big-endian: Min X, Y and Z at 0, 4 and 8, then Max X, Y
        /// and Z at 12, 16 and 20.
        /// </summary>
        public static byte[] SerializeBoundingBox(object x)
        {
            var m = (BoundingBox)x;
            var r = new byte[24];
            SerializeFloat(m.Min.X, r, 0);
            SerializeFloat(m.Min.Y, r, 4);
            SerializeFloat(m.Min.Z, r, 8);
            SerializeFloat(m.Max.X, r, 12);
            SerializeFloat(m.Max.Y, r, 16);
            SerializeFloat(m.Max.Z, r, 20);
            return r;
        }

        /// <summary>
        /// Reads the same six offsets back into Min and Max.
        /// </summary>
        public static object DeserializeBoundingBox(byte[] data)
        {
            return new BoundingBox()
            {
                Min = new Vector(DeserializeFloat(data, 0), DeserializeFloat(data, 4), DeserializeFloat(data, 8)),
                Max = new Vector(DeserializeFloat(data, 12), DeserializeFloat(data, 16), DeserializeFloat(data, 20)),
            };
        }
    }
}

/*
 * Converts between hexadecimal text and bytes. ToByteArray wraps TryParseHexString and turns its
 * failure into exceptions. TryParseHexString relies on TryParseHexChar for each digit.
 * FromByteArray goes the other way, turning exactly the first twelve bytes into twenty-four
 * lowercase hex characters through ToHexChar.
 */
using System;

namespace Hope.Common.Protocol
{
    public static class ProtocolUtils
    {

        /// <summary>
        /// Works as an extension on string. Null throws ArgumentNullException and any non-hex
        /// character throws FormatException; otherwise it returns the parsed bytes.
        /// </summary>
        public static byte[] ToByteArray(this string s)
        {
            if (s == null) throw new ArgumentNullException("s");
            byte[] bytes;
            if (!TryParseHexString(s, out bytes)) throw new FormatException("String should contain only hexadecimal digits.");
            return bytes;
        }

        /// <summary>
        /// Returns false with bytes left null on null input or on any invalid character. An empty
        /// string yields an empty array and true.
        /// </summary>
        public static Boolean TryParseHexString(String s, out Byte[] bytes)
        {
            bytes = null;
            if (s == null) return false;

            // (Length + 1) / 2 rounds up so an odd-length string still fits: "abc" gets two bytes.
            var parsedBytes = new Byte[(s.Length + 1) / 2];
            var index = 0;
            var current = 0;

            // With odd length, the first digit alone forms the first byte, so "abc" parses as 0x0A
            // then 0xBC rather than leaving half a byte at the end.
            if (s.Length % 2 == 1)
            {
                var value = 0;

                if (!TryParseHexChar(s[index++], out value)) return false;
                parsedBytes[current++] = (Byte)(value);
            }

            // After the odd-digit step the remaining length is even, so reading two characters per
            // pass stays within the string.
            while (index < s.Length)
            {
                var high = 0;
                var low = 0;

                if (!TryParseHexChar(s[index++], out high) ||
                    !TryParseHexChar(s[index++], out low)) return false;

                // Shifts the high digit into the upper nibble: 'b' and 'c' give (11 << 4) | 12 =
                // 0xBC.
                parsedBytes[current++] = (Byte)((high << 4) | (low));
            }

            bytes = parsedBytes;
            return true;
        }

        /// <summary>
        /// Accepts only 0–9, a–f and A–F. Any other character sets value to 0 and returns false.
        /// </summary>
        private static Boolean TryParseHexChar(Char c, out Int32 value)
        {
            if (('0' <= c) && (c <= '9'))
            {
                value = c - '0';
                return true;
            }
            if (('a' <= c) && (c <= 'f'))
            {
                value = 10 + (c - 'a');
                return true;
            }
            if (('A' <= c) && (c <= 'F'))
            {
                value = 10 + (c - 'A');
                return true;
            }
            value = 0;
            return false;
        }

        /// <summary>
        /// Reads bytes 0–11 as three big-endian 32-bit ints and writes each as eight hex digits,
        /// most significant nibble first. Bytes past index 11 are ignored, and an array shorter
        /// than twelve throws IndexOutOfRangeException.
        /// </summary>
        public static string FromByteArray(byte[] bytes)
        {
            int offset = 0;
            int i1 = (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
            int i2 = (bytes[offset + 4] << 24) | (bytes[offset + 5] << 16) | (bytes[offset + 6] << 8) | bytes[offset + 7];
            int i3 = (bytes[offset + 8] << 24) | (bytes[offset + 9] << 16) | (bytes[offset + 10] << 8) | bytes[offset + 11];

            char[] chs = new char[24];
            // Masking with 0xF after the shift keeps each nibble correct even when the sign bit is
            // set and >> fills with ones.
            chs[0] = ProtocolUtils.ToHexChar((i1 >> 28) & 0x0000000F);
            chs[1] = ProtocolUtils.ToHexChar((i1 >> 24) & 0x0000000F);
            chs[2] = ProtocolUtils.ToHexChar((i1 >> 20) & 0x0000000F);
            chs[3] = ProtocolUtils.ToHexChar((i1 >> 16) & 0x0000000F);
            chs[4] = ProtocolUtils.ToHexChar((i1 >> 12) & 0x0000000F);
            chs[5] = ProtocolUtils.ToHexChar((i1 >> 8) & 0x0000000F);
            chs[6] = ProtocolUtils.ToHexChar((i1 >> 4) & 0x0000000F);
            chs[7] = ProtocolUtils.ToHexChar(i1 & 0x0000000F);

            chs[8] = ProtocolUtils.ToHexChar((i2 >> 28) & 0x0000000F);
            chs[9] = ProtocolUtils.ToHexChar((i2 >> 24) & 0x0000000F);
            chs[10] = ProtocolUtils.ToHexChar((i2 >> 20) & 0x0000000F);
            chs[11] = ProtocolUtils.ToHexChar((i2 >> 16) & 0x0000000F);
            chs[12] = ProtocolUtils.ToHexChar((i2 >> 12) & 0x0000000F);
            chs[13] = ProtocolUtils.ToHexChar((i2 >> 8) & 0x0000000F);
            chs[14] = ProtocolUtils.ToHexChar((i2 >> 4) & 0x0000000F);
            chs[15] = ProtocolUtils.ToHexChar(i2 & 0x0000000F);

            chs[16] = ProtocolUtils.ToHexChar((i3 >> 28) & 0x0000000F);
            chs[17] = ProtocolUtils.ToHexChar((i3 >> 24) & 0x0000000F);
            chs[18] = ProtocolUtils.ToHexChar((i3 >> 20) & 0x0000000F);
            chs[19] = ProtocolUtils.ToHexChar((i3 >> 16) & 0x0000000F);
            chs[20] = ProtocolUtils.ToHexChar((i3 >> 12) & 0x0000000F);
            chs[21] = ProtocolUtils.ToHexChar((i3 >> 8) & 0x0000000F);
            chs[22] = ProtocolUtils.ToHexChar((i3 >> 4) & 0x0000000F);
            chs[23] = ProtocolUtils.ToHexChar(i3 & 0x0000000F);
            return new string(chs);
        }

        /// <summary>
        /// Adds 48 to 0–9 to reach '0'–'9' and 87 to 10–15 to reach 'a'–'f' (10 + 87 = 97, 'a'), so
        /// output is lowercase. Values outside 0–15 give non-hex characters.
        /// </summary>
        public static char ToHexChar(int value)
        {
            return (char)(value + (value < 10 ? 48 : 87));
        }
    }
}

/*
 * Holds static helpers used across the game code: reading flag bits from a byte, wrapping text in
 * Unity rich-text tags, checking web addresses, drawing random bytes, and framing network
 * messages. Messages are built in layers: a two-byte kind in front of a payload; a login package
 * head of type and salt with an optional two-byte length; and a sealed layer, where a
 * length-prefixed body is encrypted with Chacha20 and a four-byte HMAC-SHA256 check of the cipher
 * text is appended. Each Warp method has an UnWarp partner that reverses it, given the same
 * haslength flag or key.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace MyCode
{
    /// <summary>
    /// Bit flags, rich-text tags and the framing of the wire protocol. Two-byte numbers are little
    /// endian.
    /// </summary>
    public static class Tool
    {
        /// <summary>
        /// Reads bit i from the top: i = 0 is 0x80 and i = 7 is 0x01, the order that
        /// PStatsCol.Getbyte and CStatsCol.Getbyte write.
        /// </summary>
        public static bool GetBit(byte b, int i)
        {
            // For example, b = 0x40 and i = 1 shift right by 6 to give 1, so the result is true.
            return ((b >> (7 - i)) & 1) == 1;
        }
        public static string TextSetColor(string color, string text)
        {
            return "<color=" + color + ">" + text + "</color>";
        }
        public static string TextSetColor(Color color, string text)
        {
            // Produces #RRGGBBAA. Each channel is rounded, so 1 gives FF and 0.5 gives 0.5 × 255 +
            // 0.5 = 128, which is 80. Values outside 0 to 1 are clamped to 00 and FF.
            return TextSetColor("#" + Hex(color.r) + Hex(color.g) + Hex(color.b) + Hex(color.a), text);
        }
        static string Hex(float f) => ((int)Mathf.Clamp(f * 255 + 0.5f, 0, 255)).ToString("X2");
        public static string TextSetSize(uint size, string text)
        {
            return "<size=" + size + ">" + text + "</size>";
        }
        /// <summary>An absolute http or https address.</summary>
        public static bool IsURL(string str)
        {
            // Relative paths and other schemes such as ftp give false.
            return Uri.TryCreate(str, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
        public static byte[] RandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(bytes);
            return bytes;
        }
        public static bool ByteArrayCompare(byte[] a, byte[] b)
        {
            // Any null gives false, even when both are null.
            if (a == null || b == null || a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i]) return false;
            return true;
        }
        static byte[] Join(byte[] head, byte[] data)
        {
            byte[] all = new byte[head.Length + data.Length];
            Array.Copy(head, all, head.Length);
            Array.Copy(data, 0, all, head.Length, data.Length);
            return all;
        }
        static byte[] Part(byte[] data, int start, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, start, part, 0, length);
            return part;
        }
        /// <summary>[kind, 2 bytes][payload]</summary>
        public static byte[] WarpKind(ushort kind, byte[] payload)
        {
            // Little endian, so kind 0x0107 becomes the bytes 07 01.
            return Join(new byte[] { (byte)kind, (byte)(kind >> 8) }, payload);
        }
        public static ushort UnWarpKind(byte[] data, out byte[] payload)
        {
            payload = Part(data, 2, data.Length - 2);
            return (ushort)(data[0] | data[1] << 8);
        }
        /// <summary>[type][salt][length, 2 bytes, when haslength][data]</summary>
        public static byte[] WarpDatatoLoginPkg(byte type, byte salt, bool haslength, byte[] data)
        {
            byte[] head = haslength ? new byte[] { type, salt, (byte)data.Length, (byte)(data.Length >> 8) } : new byte[] { type, salt };
            return Join(head, data);
        }
        public static byte[] UnWarpLoginPkgToData(byte[] pkg, bool haslength)
        {
            if (!haslength) return Part(pkg, 2, pkg.Length - 2);
            // Only the stated number of bytes after the four-byte head is returned, and any
            // trailing bytes are ignored.
            return Part(pkg, 4, pkg[2] | pkg[3] << 8);
        }
        const int CheckSize = 4;
        static byte[] Check(byte[] key, byte[] cyped, int length)
        {
            // The check is the first four bytes of the HMAC-SHA256, keyed with the session key,
            // over the first length bytes of the input.
            using (var hmac = new HMACSHA256(key)) return Part(hmac.ComputeHash(cyped, 0, length), 0, CheckSize);
        }
        /// <summary>
        /// ChaCha20 of [length, 2 bytes][data] with the session key, then a check value of the
        /// cipher text.
        /// </summary>
        public static byte[] WarpDataWlenedcypedckced(byte[] data, byte[] key)
        {
            // The layout is a 12-byte nonce, the encrypted two-byte length and data, then 4 check
            // bytes. For example, 10 bytes of data give 12 + 12 + 4 = 28 bytes.
            byte[] cyped = Chacha20.ChaChaCyp(Join(new byte[] { (byte)data.Length, (byte)(data.Length >> 8) }, data), key);
            return Join(cyped, Check(key, cyped, cyped.Length));
        }
        /// <summary>False when the check value or the length does not hold.</summary>
        public static bool UnWarpDataWlenedcypedckced(byte[] data, byte[] key, out byte[] plain)
        {
            plain = null;
            int cypedLength = data.Length - CheckSize;
            // 14 is the 12-byte nonce plus the 2-byte length, the shortest valid cipher text. The
            // check is verified before anything is decrypted.
            if (cypedLength < 14 || !ByteArrayCompare(Check(key, data, cypedLength), Part(data, cypedLength, CheckSize))) return false;
            byte[] body = Chacha20.ChaChaUnCyp(Part(data, 0, cypedLength), key);
            // The decrypted length field must equal the bytes after it. For 10 bytes of data, the
            // body is 12 bytes long and its field must read 10.
            if ((body[0] | body[1] << 8) != body.Length - 2) return false;
            plain = Part(body, 2, body.Length - 2);
            return true;
        }
    }
}

/*
 * Helpers for the framed byte protocol and address parsing. Outgoing data goes through
 * BuildFinalCadr, which appends a CRC and then wraps the result in C0…C1 with 7D escaping (an
 * escaped byte is XORed with 32). On the incoming side, Copy appends each received chunk to an
 * accumulating buffer. GetCadrs then cuts out every complete C0…C1 span, unwraps it with
 * UnWrapC0C1 and leaves the unfinished tail in the buffer. ToByteArray turns a dotted string into
 * four bytes.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Periphery.Connection
{
    public static class Utils
    {
        public const byte C0 = 0xC0;
        public const byte C1 = 0xC1;
        public const byte ControlEscape = 0x7D;

        /// <summary>
        /// Bytes that must be escaped inside a frame body so they are never mistaken for frame
        /// boundaries.
        /// </summary>
        public static byte[] specialSymbols = new[] {
            C0, C1, ControlEscape
        };

        /// <summary>
        /// Из строки "127.0.0.1" в качестве параметра построит массив { 127, 0, 0, 1 }
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte[] ToByteArray(string val)
        {
            // Missing or unparseable parts stay 0: "10.0.5" gives {10,0,5,0}, "300.1" gives
            // {0,1,0,0}, and null gives {0,0,0,0}.
            var bytes = new byte[4];

            var numbers = (val ?? string.Empty).Split('.');
            int i = 0;
            foreach (var n in numbers)
            {
                byte part;
                byte.TryParse(n, out part);
                bytes[i++] = part;
                // Parts after the fourth are ignored.
                if (i == bytes.Length) break;
            }

            return bytes;
        }

        /// <summary>
        /// Обрабатывает и оборачивает пакет 'C0' и 'C1' байтами
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public static byte[] WrapC0C1(byte[] ar)
        {
            var buf = new List<byte> { C0 };
            foreach (var b in ar)
            {
                if (specialSymbols.Contains(b))
                {
                    buf.Add(ControlEscape);
                    // XOR with 32 maps C0 to E0, C1 to E1 and 7D to 5D, so the escaped form is
                    // never a special byte itself.
                    buf.Add((byte)(b ^ 32));
                }
                else
                {
                    buf.Add(b);
                }
            }

            buf.Add(C1);

            return buf.ToArray();
        }

        /// <summary>
        /// Добавляет к пакету CRC16
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public static byte[] BuildFinalCadr(byte[] ar)
        {
            // The CRC is computed over the unescaped payload, and the CRC bytes are then escaped
            // along with it.
            return WrapC0C1(WrapCadrByCrc(ar));
        }

        public static byte[] WrapCadrByCrc(byte[] ar)
        {
            var crc = Crc.CalcCrc(ar);
            var oldLength = ar.Length;
            // Array.Resize allocates a new array, so the caller's array is not modified.
            System.Array.Resize(ref ar, ar.Length + 2);
            // Takes the first two bytes of BitConverter.GetBytes(crc); on a little-endian machine
            // this is the low byte first.
            System.Array.Copy(System.BitConverter.GetBytes(crc), 0, ar, oldLength, 2);

            return ar;
        }

        /// <summary>
        /// Снимает C0 и C1. Удаляет ControlEscape, экранирующие байты C0 C1 и 7D
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public static byte[] UnWrapC0C1(byte[] ar)
        {
            if (ar == null) return new byte[0];
            if (ar.Length == 0) return new byte[0];
            // Malformed input yields an empty array, never null.
            if (ar[0] != C0 || ar[ar.Length - 1] != C1) return new byte[0];
            
            var result = new List<byte>();
            var isFrame = false;
            for (int i = 0; i < ar.Length; i++)
            {
                if (ar[i] == C0)
                {
                    // A C0 anywhere but the first position rejects the whole frame.
                    if (i != 0) return new byte[0];
                    continue;
                }

                if (ar[i] == C1)
                {
                    if (i == ar.Length - 1) break;
                    // A C1 before the last position also rejects the frame.
                    return new byte[0];
                }

                if (ar[i] == ControlEscape)
                {
                    // The flag applies to the next byte only: C0 01 7D E0 C1 unwraps to {01, C0}.
                    // A 7D directly before the final C1 is dropped.
                    isFrame = true;
                    continue;
                }

                result.Add(isFrame ? (byte)(ar[i] ^ 32) : ar[i]);
                isFrame = false;
            }

            return result.ToArray();
        }

        /// <summary>
        /// Копирует данные из source в dest с указанным индексом.
        /// Если индекс + длина больше длины приёмника, то размер приёмника увеличивается
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        /// <param name="startPos"></param>
        /// <param name="count"></param>
        public static void Copy(byte[] source, ref byte[] dest, int startPos, int count)
        {
            // dest only grows, never shrinks; callers pass startPos = dest.Length, so the chunk is
            // appended.
            if (dest.Length < (startPos + count))
            {
                System.Array.Resize(ref dest, startPos + count);
            }

            System.Array.Copy(source, 0, dest, startPos, count);
        }

        /// <summary>
        /// Выделяет кадры из инпута, остаток перетаскивает в начало инпута
        /// </summary>
        /// <returns></returns>
        public static List<byte[]> GetCadrs(ref byte[] ar)
        {
            // Bytes before the first C0 are skipped. A second C0 before a C1 stays inside the
            // span, so that span unwraps to an empty array that is still added to the result.
            // Example: {05, C0, 01, C1, C0, 02} returns [{01}] and leaves ar = {C0, 02}.
            var result = new List<byte[]>();

            var state = FindState.C0;
            var start = 0;
            var end = 0;

            for (int i = 0; i < ar.Length; i++)
            {
                switch (state)
                {
                    case FindState.C0:
                        if (ar[i] != C0) continue;
                        state = FindState.C1;
                        start = i;
                        continue;
                    case FindState.C1:
                        if (ar[i] != C1) continue;
                        end = i;
                        var len = end - start + 1;
                        var newar = new byte[len];
                        System.Array.Copy(ar, start, newar, 0, len);
                        result.Add(UnWrapC0C1(newar));
                        
                        state = FindState.C0;
                        break;
                }
            }
            // If no frame completed, ar is left untouched, leading bytes included; once a frame
            // completes, everything up to its C1 is dropped.
            if (end > 0) 
                ar = ar.Skip(end + 1).ToArray();
            return result;
        }

        #region FSM

        private enum FindState
        {
            C0,
            C1
        }

        #endregion
    }
}

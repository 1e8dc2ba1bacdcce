/*
 * Converts double arrays to base64 text and back by copying their in-memory bytes, eight per
 * value, in the machine's byte order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.Model
{
    internal static class ValuesConverter
    {
        public static byte[] ToByteArray(double[] values)
        {
            var data = new byte[values.Length * 8];
            Buffer.BlockCopy(values, 0, data, 0, data.Length);
            return data;
        }

        public static double[] ToDoubleArray(byte[] bytes)
        {
            var data = new double[bytes.Length / 8];
            // A byte count not divisible by eight makes BlockCopy throw, and FromBase64String
            // turns that into null.
            Buffer.BlockCopy(bytes, 0, data, 0, bytes.Length);
            return data;
        }

        public static string ToBase64String( IEnumerable<double> values)
        {
            try
            {
                return Convert.ToBase64String(ToByteArray(values.ToArray()));
            }
            catch
            {
                // Any failure, such as a null sequence, yields an empty string.
                return String.Empty;
            }
        }

        public static double[] FromBase64String(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            try
            {
                return ToDoubleArray(Convert.FromBase64String(value));
            }
            catch
            {
                return null;
            }
        }
    }
}

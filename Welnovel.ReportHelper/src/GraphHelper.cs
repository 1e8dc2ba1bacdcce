/*
 * Small conversion helpers for chart drawing: reading typed values from an extras collection,
 * unpacking a packed ARGB integer into a WPF colour, and turning a rendered WPF bitmap into a GDI+
 * bitmap.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welnovel.ReportHelper
{
    internal static class GraphHelper
    {
        /// <summary>
        /// The stored value is unboxed straight to T, so the type must match exactly; an int stored
        /// where double is asked for throws InvalidCastException. That exception, a missing key or
        /// a null entry all return defValue.
        /// </summary>
        public static T GetValue<T>(this Welnovel.Chromatogram.Model.Extras extras, string key, T defValue)
        {
            try
            {
                var extra = extras[key];
                if (extra == null)
                {
                    return defValue;
                }

                return (T)(object)extra.Value;
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        /// <summary>
        /// The integer is read as 0xAARRGGBB: 0xFF00FF00 gives A 255, R 0, G 255, B 0, which is
        /// opaque green.
        /// </summary>
        public static Color ToColor(this int integer)
        {
            return new Color
            {
                A = Convert.ToByte((integer >> 24) & 0x000000FF),
                R = Convert.ToByte((integer >> 16) & 0x000000FF),
                G = Convert.ToByte((integer >> 8) & 0x000000FF),
                B = Convert.ToByte((integer) & 0x000000FF)
            };
        }

        public static System.Drawing.Bitmap ToBitmap(this RenderTargetBitmap bitmap)
        {
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));

            // The stream is not disposed, because a GDI+ Bitmap built from a stream needs that
            // stream for its whole lifetime.
            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            return new System.Drawing.Bitmap(stream);
        }
    }
}

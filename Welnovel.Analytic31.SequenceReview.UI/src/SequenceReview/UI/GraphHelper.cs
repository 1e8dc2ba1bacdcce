/*
 * Extension helpers for the chart code: a lookup in Extras that falls back to a default, unpacking
 * an int into an ARGB color, and turning a rendered WPF bitmap into a System.Drawing bitmap
 * through a BMP stream.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.SequenceReview.UI
{
    static class GraphHelper
    {
        /// <summary>
        /// A missing key, a null entry, a value of another type or any other exception yields
        /// defValue.
        /// </summary>
        public static T GetValue<T>(this Extras extras, string key, T defValue)
        {
            try
            {
                Extra value = extras[key];
                return value == null ? defValue : (T)value.Value;
            }
            catch(Exception)
            {
                return defValue;
            }
        }
        public static Color ToColor(this int integer)
        {
            // Bytes run alpha, red, green, blue from high to low, e.g. 0x80FF0000 gives A 128, R
            // 255, G 0, B 0.
            return new Color { A = Convert.ToByte((integer >> 24) & 0xFF), R = Convert.ToByte((integer >> 16) & 0xFF), G = Convert.ToByte((integer >> 8) & 0xFF), B = Convert.ToByte(integer & 0xFF) };
        }
        public static System.Drawing.Bitmap ToBitmap(this RenderTargetBitmap bitmap)
        {
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            // The stream is left open because a Bitmap built from a stream needs it for its whole
            // lifetime.
            var ms = new System.IO.MemoryStream();
            encoder.Save(ms);
            return new System.Drawing.Bitmap(ms);
        }
    }
}

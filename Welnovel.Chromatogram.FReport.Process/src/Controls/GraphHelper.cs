/*
 * Extension helpers for ChromatogramGraphic. They read typed values from an Extras collection with
 * a fallback, unpack an ARGB integer into a WPF color, and convert a rendered WPF bitmap into a
 * GDI+ bitmap that FastReport can draw.
 */
using System.Windows.Media.Imaging;
using System;
using Welnovel.Chromatogram.FReport.Process.Controls;
using Welnovel.UI.Chart;
using Welnovel.Chromatogram.FReport.Process.Data;
using System.Windows.Media;
using SColor = System.Windows.Media.Color;
using Welnovel.Chromatogram.Model;
using DColor = System.Drawing.Color;
using Des = System.Drawing;

using Welnovel.Chromatogram.Model.Helpers;
namespace Welnovel.Chromatogram.FReport.Process.Controls
{
    internal static class GraphHelper
    {
        public static T GetValue<T>(this Extras extras, string key, T defValue)
        {
            // Any failure returns defValue, whether the lookup throws or the stored value has
            // another type; e.g. a boxed int read as long fails the cast and yields the default.
            try
            {
                Extra extra = extras[key];
                if (extra == null)
                    return defValue;
                return (T)extra.Value;
            }
            catch (Exception)
            {
                return defValue;
            }
        }

        public static SColor ToColor(this int integer)
        {
            // Bits 24-31 give alpha, 16-23 red, 8-15 green and 0-7 blue; e.g. 0x7F102030 gives
            // A=127, R=16, G=32, B=48.
            return new SColor()
            {
                A = Convert.ToByte((integer >> 24) & 0xFF),
                R = Convert.ToByte((integer >> 16) & 0xFF),
                G = Convert.ToByte((integer >> 8) & 0xFF),
                B = Convert.ToByte(integer & 0xFF)
            };
        }

        public static Des.Bitmap ToBitmap(this RenderTargetBitmap bitmap)
        {
            BmpBitmapEncoder bbe = new BmpBitmapEncoder();
            bbe.Frames.Add(BitmapFrame.Create(bitmap));
            // The stream stays open because a GDI+ Bitmap built from a stream needs that stream
            // for the bitmap's lifetime.
            var stream = new System.IO.MemoryStream();
            bbe.Save(stream);
            return new System.Drawing.Bitmap(stream);
        }
    }
}

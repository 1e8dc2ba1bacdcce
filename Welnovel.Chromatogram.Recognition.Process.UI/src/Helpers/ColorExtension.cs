/*
 * Splits a packed int into ARGB bytes, alpha in the top byte and blue in the lowest. The masking
 * also copes with negative values: 0x80FF0000 gives A=128, R=255.
 */
using System.Windows.Media;
namespace Welnovel.Chromatogram.Recognition.Process.UI.Helpers {
    public static class ColorExtension {
        public static Color ToColor(this int value)
        {
            return new Color { A = System.Convert.ToByte((value >> 24) & 255), R = System.Convert.ToByte((value >> 16) & 255), G = System.Convert.ToByte((value >> 8) & 255), B = System.Convert.ToByte((value >> 0) & 255) };
        }
    }
}

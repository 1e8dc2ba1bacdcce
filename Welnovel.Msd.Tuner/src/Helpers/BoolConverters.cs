using System.Windows;
using System.Windows.Media;

namespace Welnovel.Msd.Tuner.Helpers
{
    /// <summary>
    /// A passed check is shown in the normal colour, a failed one in red.
    /// </summary>
    internal static class BoolToBrushConverter
    {
        public static Brush Convert(bool isValid)
        {
            return isValid ? Brushes.Black : Brushes.Red;
        }
    }

    /// <summary>
    /// A failed check is shown in bold.
    /// </summary>
    internal static class BoolToFontWeightConverter
    {
        public static FontWeight Convert(bool isValid)
        {
            return isValid ? FontWeights.Normal : FontWeights.Bold;
        }
    }
}

/*
 * Converts a colour id to a solid brush, reading it as ARGB with alpha in the top byte. A null
 * value yields null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Welnovel.Panel.Scheduler.UI.Helpers;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class ColorIdToBrushConverter : ConverterBase<ColorIdToBrushConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            // The value must be a boxed uint. On a little-endian machine the reversed bytes run A,
            // R, G, B: 0xFF102030 becomes [FF,10,20,30], giving A=FF, R=10, G=20, B=30.
            var c32 = Enumerable.Reverse(BitConverter.GetBytes((uint)value)).ToArray();
            return new SolidColorBrush(Color.FromArgb(c32[0], c32[1], c32[2], c32[3]));
        }
    }
}

/*
 * Turns a scheduler group action into a solid brush by unpacking its ColorId as 32-bit ARGB. Any
 * other bound value gives null.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class ActionColorConverter : ConverterBase<ActionColorConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var action = value as SchedulerGroupAction;
            if (action != null)
            {
                return new SolidColorBrush(UIntToColor(action.ColorId));
            }
            return null;
        }

        /// <summary>
        /// Each shift moves one byte to the low end, and the byte cast keeps only that byte. For
        /// example, 0xFF336699 gives A=0xFF, R=0x33, G=0x66 and B=0x99, so the top byte is the
        /// alpha.
        /// </summary>
        private Color UIntToColor(uint color)
        {
            var a = (byte)(color >> 0x18);
            var r = (byte)(color >> 0x10);
            var g = (byte)(color >> 0x8);
            var b = (byte)(color >> 0x0);
            return Color.FromArgb(a, r, g, b);
        }
    }
}

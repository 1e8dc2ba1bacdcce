/*
 * Wraps a bound brush in a 16×16 filled rectangle so it can be shown as a small colour icon. A
 * value that is not a brush yields null.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Shapes;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls
{
    class BrushToIconConverter : ConverterBase<BrushToIconConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var brush = value as Brush;
            if (brush == null)
                return null;
            // A new element is built on every conversion, so each binding target gets its own
            // rectangle.
            return new Rectangle { Width = 16, Height = 16, Fill = brush };
        }
    }
}

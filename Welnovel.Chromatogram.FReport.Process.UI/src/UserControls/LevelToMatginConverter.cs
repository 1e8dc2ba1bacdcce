/*
 * Converts a tree item's depth into a left margin that indents it by 10 units for each level.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Welnovel.Chromatogram.FReport.Process.UI.UserControls
{
    public class LevelToMatginConverter : IValueConverter
    {
        private const double Margin = 10;

        /// <summary>
        /// Level 1 gives 0, level 3 gives 20, and level 0 gives -10. The cast throws unless the
        /// value is a boxed int.
        /// </summary>
        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            return new Thickness((int)o * Margin - Margin, 0, 0, 0);
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

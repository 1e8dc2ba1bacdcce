using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Chromatogram.SmartReport.Process.Helpers;
using Welnovel.Chromatogram.SmartReport.Process.Wrappers;

namespace Welnovel.Chromatogram.SmartReport.Process.UI.UserControls
{
    /// <summary>
    /// The filter presets of a table page (TemplateEditor's preset menu); null for other pages.
    /// </summary>
    class FilterPresetsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var page = value as TablePageWrapper;
            return page == null ? null : FilterPresetsManager.GetPresets(page.Id);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

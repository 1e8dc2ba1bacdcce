using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.Chromatogram.Clean.Process.UI.Properties;
using Welnovel.Chromatogram.Model;
using Microsoft.Win32;

namespace Welnovel.Chromatogram.Clean.Process.UI
{
    /// <summary>
    /// CleanProcessUI	
    /// </summary>
    [PluginExport("Rennodex.Chromatogram.Clean.Process")]
    public class CleanProcessUI : IEditPlugin, IPluginMetadata
    {
        /// <summary>
        /// GetUserControl
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="settings">settings</param>
        /// <returns>GetUserControl</returns>
        public object GetUserControl(PluginData data, Extras settings)
        {
            // Each call builds a new control with its own settings object, so two panels opened
            // for the same plugin never share state.
            return new CleanProcessUC
                   {
                       Settings = new CleanProcessSettings(Id, data, settings)
                   };
        }

        /// <summary>
        /// Gets Id
        /// </summary>
        public string Id { get { return "Rennodex.Chromatogram.Clean.Process"; } }
    }
    /// <summary>
    /// Converts process state and time to text
    /// </summary>
    public class TimeToText : IMultiValueConverter
    {
        /// <summary>
        /// Converts process state and date time value to string
        /// </summary>
        /// <param name="values">Process state and DateTime value</param>
        /// <param name="targetType">Unused type</param>
        /// <param name="parameter">Unused parameters</param>
        /// <param name="culture">Culture info</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing leaves the target text unchanged while the inputs are not ready
            // yet.
            var result = Binding.DoNothing;
            if (values == null)
            {
                return result;
            }
            // UnsetValue appears while a source binding has not resolved, and the casts below
            // would throw on it.
            if (values.Any(a => a == DependencyProperty.UnsetValue))
            {
                return result;
            }
            // Exactly two values are expected, in the order of state flag, then time.
            if (values.Count() != 2)
            {
                return result;
            }
            var processNow = (bool)values[0];
            var dt = (DateTime)values[1];
            // The next run is dt plus DeltaSeconds. Once more than DeltaSeconds have passed since
            // dt, the run is overdue and shows as "now", as it does while one is running.
            if (processNow || (DateTime.Now - dt).TotalSeconds > CleanProcessSettings.DeltaSeconds)
            {
                return Resources.TimeToText_Now;
            }
            // If DeltaSeconds were 3600 and dt were 10:00:00, this would show 11:00:00. The fixed
            // pattern uses dots for time as well as date.
            return dt.AddSeconds(CleanProcessSettings.DeltaSeconds).ToString("dd.MM.yyyy HH.mm.ss");
        }
        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetTypes">targetTypes</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>Convert back</returns>
        /// <exception cref="NotSupportedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The text is display-only and is never parsed back into state or time.
            throw new NotSupportedException();
        }
    }
}

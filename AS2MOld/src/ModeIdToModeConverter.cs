/*
 * Converts between a mode id string and a mode object from the shared SettingsHost settings for
 * two-way bindings: Convert looks the id up in Modes, and ConvertBack reads ModeId off the chosen
 * mode. While no settings are loaded, both return Binding.DoNothing, which leaves the bound target
 * or source as it is.
 */
namespace AS2MOld
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using Welnovel.Panel.Periphery.Common.Helpers;

    /// <summary>
    /// Конвертер идентификатора режима работы ДАЖ-2М в параметры режима.
    /// </summary>
    internal class ModeIdToModeConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            var settings = SettingsHost.Instance.Settings;
            if ( settings == null )
                return Binding.DoNothing;

            // A value that is not a string, or is null or empty, falls back to the first mode, or
            // to null when Modes is empty.
            if ( !( value is string modeId ) || string.IsNullOrEmpty( modeId ) )
                return settings.Modes.FirstOrDefault( );

            return settings.Modes[modeId];
        }

        /// <inheritdoc />
        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if ( SettingsHost.Instance.Settings == null )
                return Binding.DoNothing;

            // Any value that is not an AsOldMode, null included, writes null back to the source.
            if ( !( value is AsOldMode mode ) )
                return null;

            return mode.ModeId;
        }
    }
}

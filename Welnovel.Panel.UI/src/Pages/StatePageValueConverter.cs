/*
 * Multi-value converters that decide whether parts of the state page are shown, based on the
 * current instrument and binding flags.
 */
namespace Welnovel.Panel.UI.Pages
{
    using System;
    using Common.Helpers;
    using System.Windows;
    using System.Linq;
    using Welnovel.Panel.Common;

    class GcConverter : Common.Helpers.MultiConverterBase<GcConverter>
    {
        #region Overrides of ConverterBase

        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Requires at least three values but reads only the first. A missing or disconnected
            // instrument collapses, an LC instrument collapses, and any other connected instrument
            // is visible, including one without ILcSupport.
            if(values.Length<3) return Visibility.Collapsed;
            
            var instrument = values[0] as IInstrument;
            if (instrument == null || !instrument.IsConnected)
                return Visibility.Collapsed;
            var lc = instrument as ILcSupport;
            if (lc == null)
                return Visibility.Visible;
            return lc.IsLc ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }

    class ValvesVisibilityConverter : Common.Helpers.MultiConverterBase<ValvesVisibilityConverter>
    {
        #region Overrides of ConverterBase

        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(values.Length<3) return Visibility.Collapsed;
            // An explicit false in the third value hides the valves; otherwise they are visible
            // only when the instrument supports rotation and lists at least one valve.
            if (false.Equals(values[2]))
                return Visibility.Collapsed;

            var rotate = values[0] as IValveRotateSupport;
            return rotate == null || !rotate.Valves.Any() ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }
}

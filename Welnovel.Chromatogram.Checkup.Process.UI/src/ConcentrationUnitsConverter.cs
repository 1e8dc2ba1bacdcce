/*
 * Chooses the concentration units to show for a peak from three bound values, in this order: a
 * PeakWrapper, a CalcLimitsMode and a ConcentrationUnits. It reads the detector type from the
 * peak's channel name and passes it, with the mode and units, to
 * CheckupCalculation.GetConcentrationUnits.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Welnovel.Chromatogram.Checkup.Process.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class ConcentrationUnitsConverter : MultiConverterBase<ConcentrationUnitsConverter>
    {
        #region IValueConverter Members


        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var peak = values[0] as PeakWrapper;
            var calcLimitsMode = (CalcLimitsMode)values[1];
            var concentrationUnits = (ConcentrationUnits) values[2];

            return CheckupCalculation.GetConcentrationUnits(calcLimitsMode, concentrationUnits, Detectors.GetDetectorType(peak.ChannelName, null));
        }

        /// <summary>
        /// The conversion is one-way only; the empty array hands nothing back to the sources.
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[0];
        }

        #endregion
    }
}

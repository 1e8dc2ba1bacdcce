/*
 * Presents the leading peak of a peak-wrapper collection as the selected item. A new selection is
 * turned into setting IsLeading on that wrapper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class SelectedComponentConverter : ConverterBase<SelectedComponentConverter>
    {
        #region Overridden Implementation

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var peakWrappers = value as IEnumerable<PeakWrapperBase>;
            
            if(peakWrappers != null)
            {
                // When no wrapper is leading, the result is null, so nothing is selected.
                return peakWrappers.FirstOrDefault(comp => comp.IsLeading);
            }

            // A value that is not a peak-wrapper sequence leaves the target unchanged.
            return Binding.DoNothing;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var peakWrapper = value as PeakWrapperBase;

            if(peakWrapper == null)
            {
                return Binding.DoNothing;
            }

            // The selection is applied by this side effect. Returning DoNothing afterwards keeps
            // the binding from writing anything to the collection source.
            peakWrapper.IsLeading = true;

            return Binding.DoNothing;
        }

        #endregion
    }
}

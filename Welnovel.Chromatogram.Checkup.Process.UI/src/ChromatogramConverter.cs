/*
 * Maps a chromatogram id to the chromatogram object in a ChromatogramPackage, and maps it back.
 * The package comes from the DataContext of the FrameworkElement passed as the converter
 * parameter, not from the bound value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process.UI
{
    internal class ChromatogramConverter : ConverterBase<ChromatogramConverter>
    {
        #region IValueConverter Members

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fe = parameter as FrameworkElement;
            if (fe == null)
                return Binding.DoNothing;

            var package = fe.DataContext as ChromatogramPackage;
            if (package == null)
                return Binding.DoNothing;

            // Compares each chromatogram's IIdItem.Id with the bound string by ordinal equality
            // and takes the first match.
            var retVal = package.Chromatograms.Where(calculationChromatogram => ((IIdItem)calculationChromatogram).Id == (string)value)
                .FirstOrDefault();

            // If there is no package or no match, Binding.DoNothing leaves the target value as it
            // was.
            if (retVal == null)
                return Binding.DoNothing;

            return retVal;
        }

        /// <summary>
        /// The reverse direction turns a selected chromatogram into its id.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var chrom = value as Welnovel.Chromatogram.Model.Chromatogram;
            if (chrom == null)
            {
                return Binding.DoNothing;
            }

            return ((IIdItem)chrom).Id;
        }

        #endregion
    }
}

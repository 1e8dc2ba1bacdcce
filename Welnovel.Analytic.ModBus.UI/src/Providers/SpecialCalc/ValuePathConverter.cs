/*
 * Turns a stored value path into a readable label by looking it up in the tree data of a
 * SpecialCalcValueSelector. That selector reaches the converter through a BindProxy passed as the
 * converter parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Analytic.ModBus.ModBusParams.ProviderParam.Providers.SpecialCalc;
using Welnovel.Analytic.ModBus.UI.UserControls.Providers.NaturalGas;

namespace Welnovel.Analytic.ModBus.UI.UserControls.Providers.SpecialCalc
{
    class ValuePathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SpecialCalcValueSelector selector = (parameter as BindProxy)?.DataContext as SpecialCalcValueSelector;
            if (selector == null)
            {
                return null;
            }

            // Any ItemsSource other than a List<ExportData> yields null.
            List<ExportData> exportDatas = selector.Tv.ItemsSource as List<ExportData>;
            if (exportDatas == null)
            {
                return null;
            }

            ExportParam exportParam = SpecialCalcWrapper<double>.GetParam(exportDatas, value as string);
            // If no parameter matches, each ?. yields null, and concatenation treats null as
            // empty, so the label becomes " -  -  - ".
            return exportParam?.Table.ExportData.Name + " - " + exportParam?.Table.Name + " - " + exportParam?.Name + " - " + exportParam?.Key;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

/*
 * Turns a bound collection of ASVial items into a sample editor object obtained from the host,
 * passing it the SampleInfo of each vial. The multi-value form forwards only its first value to
 * the single-value form, and neither form converts back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Welnovel.Panel.Periphery.Common;
using IPeripheryPluginMasterManager = Welnovel.Panel.Periphery.Common.IPeripheryPluginMasterManager;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public class ItemsToSampleInfo : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IEnumerable enumerable = value as IEnumerable;
            if (enumerable == null) 
                return null;
            // Cast is lazy: an element that is not an ASVial throws only when Any or the editor
            // enumerates it.
            IEnumerable<ASVial> vials = enumerable.Cast<ASVial>();
            if (!vials.Any()) 
                return null;
            return ((IPeripheryPluginMasterManager)ASStatic.Host).GetSampleEditor(vials.Select(a => a.SampleInfo));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing leaves the target unchanged, whereas the single-value form returns
            // null for empty or non-enumerable input.
            if (values == null)
                return Binding.DoNothing;
            if (!values.Any())
                return Binding.DoNothing;
            return Convert(values[0], targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

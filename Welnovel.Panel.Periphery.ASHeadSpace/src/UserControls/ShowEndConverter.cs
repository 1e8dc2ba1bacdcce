/*
 * Tells whether a vial row ends its analysis group, so the end of the group can be shown. The
 * first value is the vial and the third is the model. The result is true for the last vial, for a
 * vial whose next vial starts a new analysis (ChannelStart above zero), or when this vial has
 * analysis time and the next has none.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.Periphery.ASCommon;
using ASCommon.Classes;

namespace Welnovel.Panel.Periphery.ASHeadSpace.UserControls
{
    public class ShowEndConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Common.IsNull(values))
                return Binding.DoNothing;
            if (values.Any(value => value == DependencyProperty.UnsetValue))
                return Binding.DoNothing;
            var vial = values[0] as ASVial;
            var model = values[2] as ASModel;
            if (Common.IsNull(vial) || Common.IsNull(model))
                return Binding.DoNothing;

            var nextVial = Common.GetNextElement(model.Vials, vial);
            if (Common.IsNull(nextVial))
                return true;
            // && binds tighter than ||. For example, a next vial with ChannelStart 0 and
            // AnalyseTime 0 after a vial with AnalyseTime 5 gives true, and the same next vial
            // after a vial with AnalyseTime 0 gives false.
            return nextVial.ChannelStart > 0 || vial.AnalyseTime > 0 && nextVial.AnalyseTime <= 0;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Gives the delay time shown for one vial row as a double. The first value is the vial and the
 * third is the model. While ShowEndDelay is true, each vial shows its own DelayTime. Otherwise a
 * vial that continues an analysis shows the DelayTime of that analysis's starting vial plus its
 * own CorrectDelay.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.Periphery.ASCommon;
using ASCommon.Classes;

namespace Welnovel.Panel.Periphery.ASHeadSpace.UserControls
{
    public class DelayTimeConverter : IMultiValueConverter
    {
        /// <summary>
        /// ShowEndDelay is static and shared by every instance of this converter, and it starts as
        /// true.
        /// </summary>
        static DelayTimeConverter()
        {
            ShowEndDelay = true;
        }

        public static bool ShowEndDelay { get; set; }

        #region IMultiValueConverter Members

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
            if (ShowEndDelay)
                return (double)vial.DelayTime;
            // With ShowEndDelay off, the last vial always shows 0, even if it starts an analysis.
            if (vial == model.Vials.LastOrDefault())
                return 0.0;
            if (vial.ChannelStart > 0)
                return (double)vial.DelayTime;
            // rem holds the DelayTime of the most recent starting vial. For example, a starting
            // vial with DelayTime 120 followed by our vial with CorrectDelay 5 gives 125. A vial
            // that comes before any starting vial gets just its CorrectDelay.
            double rem = 0;
            foreach (var vl in model.Vials)
            {
                if (vl.ChannelStart > 0)
                    rem = vl.DelayTime;
                else
                if (vial == vl) 
                    return (double)rem + vial.CorrectDelay;
            }
            // Reached only when the vial is not in the model's list.
            return Binding.DoNothing;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

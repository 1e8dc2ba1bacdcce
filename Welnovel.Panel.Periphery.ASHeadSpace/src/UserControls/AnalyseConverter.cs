/*
 * Works out, for one vial row, either its analysis label or its background brush. It walks the
 * model's vials in order and groups consecutive vials into numbered analyses: a vial with
 * ChannelStart above zero opens a new analysis, and a vial with ChannelStart 0 continues the
 * current one. A string target gets "number" or "number.row". Any other target gets one of two
 * brushes that alternate between odd and even analysis numbers. The first value is the vial, the
 * third is the model, and the second is not read.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Periphery.ASCommon;
using ASCommon.Classes;

namespace Welnovel.Panel.Periphery.ASHeadSpace.UserControls
{
    /// <summary>
    /// Рисует полоску шторки. Группирует подряд идущие шторки в одного хроматографического малыша.
    /// Номер - номер хроматографического малыша.
    /// Если количество шторок - болье 1 для малыша, то и подномера нумеруются.
    /// </summary>
    public class AnalyseConverter : IMultiValueConverter
    {
        /// <summary>
        /// Brush for even analysis numbers, including 0, which covers vials that come before any
        /// starting vial.
        /// </summary>
        public Brush Analyse1 = new SolidColorBrush(Colors.AliceBlue);
        public Brush Analyse2 = new SolidColorBrush(Colors.White);

        /// <summary>
        /// For a string target, a subNumber of 0 gives the bare number and anything from 1 up gives
        /// "number.subNumber". For other targets only the parity of number matters: odd gives
        /// Analyse2 and even gives Analyse1, so neighbouring analyses get different stripes.
        /// </summary>
        [Localizable(false)]
        private object GetAnalys(int number, int subNumber, Type targetType)
        {
            if (targetType == typeof(string))
            {
                if (subNumber >= 1)
                    return string.Format("{0}.{1}", number, subNumber);
                return string.Format("{0}", number);
            }
            if (number % 2 != 0)
                return Analyse2;
            return Analyse1;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Common.IsNull(values))
                return Binding.DoNothing;
            if (values.Any(value => value == DependencyProperty.UnsetValue))
                return Binding.DoNothing;
            var vial = values[0] as ASVial;
            var model = values[2] as ASModel;
            // For a string target, if the bound model is not the one held by
            // ASHeadSpaceCommands.Sequence, a fixed warning text is shown in place of a label.
            if (model != ASHeadSpaceCommands.Sequence.ASModel && targetType == typeof(string))
                return "Очень странный глюк! Ваш DataGrid отвязан от модели!";
            if (Common.IsNull(vial) || Common.IsNull(model))
                return GetAnalys(0, 0, targetType);
            // curNumber counts the starting vials seen so far, and curRow is the position of the
            // current vial inside its analysis, where 1 is the starting vial.
            var curNumber = 0;
            var curRow = 0;
            foreach (var vl in model.Vials)
            {
                if (vl.ChannelStart > 0)
                {
                    curNumber++;
                    curRow = 1;
                }
                else
                    curRow++;

                if (vial == vl)
                {
                    // Example with ChannelStart values [1,0,2,1]: the labels are "1.1", "1.2", "2"
                    // and "3". A starting vial drops its ".1" only when the next vial is missing
                    // or starts a new analysis.
                    if (targetType == typeof(string))
                    {
                        if (vl.ChannelStart == 0)
                            return GetAnalys(curNumber, curRow, targetType);
                        ASVial nextVl = Common.GetNextElement(model.Vials, vial);
                        if (Common.IsNull(nextVl) || nextVl.ChannelStart > 0)
                            return GetAnalys(curNumber, 0, targetType);
                    }
                    return GetAnalys(curNumber, curRow, targetType);

                }
                
            }
            // A vial that is not in the model gets analysis 0 with no sub-number.
            return GetAnalys(0, 0, targetType);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Picks one of two flags for the blowing area of a multi-binding according to a channel number,
 * and sends an edited flag back to the source of the assigned channel. ConvertBack resolves the
 * channel the same way the analysis time converter does: through the Param in the DataContext of
 * the element passed as parameter, and the Assigned value of its Channel tag entry.
 */
namespace Welnovel.Panel.UI.ExtControls.Common.Helpers {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using Welnovel.Panel.Common;


    /// <summary>   Преобразует ДАННЫЕ, КАНАЛ, ЗНАЧЕНИЕ в значение области продувки.    </summary>
    public class BlowingConverter : IMultiValueConverter {


        //-------------------------------------------------------------------------
        //  BlowingConverter::BlowingConverter
        //-------------------------------------------------------------------------
        ///<summary> Конструктор. </summary>
        public BlowingConverter() {
        }


        #region .  Внутренняя реализация  .

        //-------------------------------------------------------------------------
        //  BlowingConverter::Convert
        //-------------------------------------------------------------------------
        ///<summary> Конвертировать данные в значения. </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values.Length < 3)
                return null;

            // Unlike the analysis time converter, an unset channel yields null rather than falling
            // back to channel 1.
            if (values[0] == null || values[0] == DependencyProperty.UnsetValue)
                return null;

            var channel = (int) values[0];
            // Anything that is not a boxed bool counts as false.
            var value1 = values[1] is bool && (bool) values[1];
            var value2 = values[2] is bool && (bool) values[2];

            // Channel 1 returns the first flag, channel 2 the second, and any other channel false;
            // e.g. channel 2 with flags true, false gives false.
            return channel == 1 ? value1 : (channel == 2 && value2);
        }

        //-------------------------------------------------------------------------
        //  BlowingConverter::ConvertBack
        //-------------------------------------------------------------------------
        ///<summary> Преобразовать значения в данные. </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            var result = new object[] {
                Binding.DoNothing, Binding.DoNothing, Binding.DoNothing
            };

            var element = parameter as FrameworkElement;
            if (element == null)
                return result;

            var param = element.DataContext as Param;
            if (param == null) // Сочетание канала с параметром не существует.
                return result;

            // The tag is dynamic, so the indexer and the Assigned member are resolved at run time.
            dynamic tag = param.Tag;
            if (tag == null)
                return result;

            var channel = tag["Channel"];
            if (channel == null)
                return result;

            // The channel number is used directly as the slot index, so channel 1 updates
            // values[1].
            var channelIndex = (int) channel.Assigned;
            result[channelIndex] = value;

            return result;
        }

        #endregion
    }

    
}

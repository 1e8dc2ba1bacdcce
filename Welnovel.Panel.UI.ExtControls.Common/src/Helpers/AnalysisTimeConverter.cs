/*
 * Picks which of two time values an analysis-area multi-binding shows, by channel number, and
 * routes an edited value back to the matching source. Convert reads the channel, stage time and
 * maximum stage time from the first three bound values. ConvertBack finds the channel through the
 * Param that is the DataContext of the element passed as the converter parameter. Channel n
 * addresses slot n of the values array in both directions.
 */
namespace Welnovel.Panel.UI.ExtControls.Common.Helpers {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using Welnovel.Panel.Common;


    /// <summary>   Преобразует ДАННЫЕ, КАНАЛ, ВРЕМЯ_ВЫПОЛНЕНИЯ_ЭТАПА, МАКСИМАЛЬНОЕ_ВРЕМЯ_ВЫПОЛНЕНИЯ_ФАЗЫ.в значение области анализа.    </summary>
    public class AnalysisTimeConverter : IMultiValueConverter {
        //-------------------------------------------------------------------------
        //  AnalysisTimeConverter::AnalysisTimeConverter
        //-------------------------------------------------------------------------
        ///<summary> Конструктор. </summary>
        public AnalysisTimeConverter() {

        }


        #region .  Внутренняя реализация  .

        //-------------------------------------------------------------------------
        //  AnalysisTimeConverter::Convert
        //-------------------------------------------------------------------------
        ///<summary> Конвертировать данные в значения. </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // With fewer than three values the result is the integer 0, not a double.
            if (values.Length < 3)
                return 0;
            
            // A missing or unset channel counts as channel 1, so the stage time is shown by
            // default.
            var channel      = (values[0] == null || values[0] == DependencyProperty.UnsetValue) ? 1 : (int) values[0];
            // A null or non-double value becomes 0.0.
            var stageTime    = (values[1] as double?).GetValueOrDefault();
            var maxStageTime = (values[2] as double?).GetValueOrDefault();

            // Example: channel 2 with stage time 12.5 and maximum 30 gives 30; any channel other
            // than 1 or 2 gives 0.0.
            return
                channel == 1 ? stageTime :
                channel == 2 ? maxStageTime :
                0.0d;
        }

        //-------------------------------------------------------------------------
        //  AnalysisTimeConverter::ConvertBack
        //-------------------------------------------------------------------------
        ///<summary> Преобразовать значения в данные. </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            // Every slot starts as Binding.DoNothing so the sources other than the chosen one keep
            // their values.
            var result = new object[] {
                Binding.DoNothing, Binding.DoNothing, Binding.DoNothing
            };

            var element = parameter as FrameworkElement;
            if (element == null)
                return result;

            var param = element.DataContext as Param;
            if (param == null) // Сочетание канала с параметром не существует.
                return result;

            // The tag is dynamic, so its indexer and the Assigned member are resolved at run time.
            dynamic tag = param.Tag;
            if (tag == null)
                return result;

            var channel = tag["Channel"];
            if (channel == null)
                return result;

            // Channel 1 writes into the stage-time slot and channel 2 into the maximum slot,
            // mirroring Convert.
            var channelIndex = (int) channel.Assigned;
            result[channelIndex] = value;

            return result;
        }

        #endregion
    }

    
}

namespace Welnovel.Panel.UI.Pages
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using Welnovel.Panel.Common.Primitives;
    using Welnovel.Panel.UI.Common.Helpers;

    /// <summary>
    /// Класс-конвертер для видимости вкладок
    /// </summary>
    internal class SessionSignalsVisibilityConverter : ConverterBase<SessionSignalsVisibilityConverter>
    {
        #region Public Methods

        /// <summary>
        /// Конвертирует значение.
        /// </summary>
        /// <param name="value">Значение, произведённое в связывании источника.</param>
        /// <param name="targetType">Тип свойства назначения привязки.</param>
        /// <param name="parameter">Используемый параметр конвертера.</param>
        /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
        /// <returns>
        /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a boxed int, including null, counts as zero, so the tabs stay
            // collapsed.
            var count = value is int ? (int)value : 0;
            // The converter parameter is the threshold. A missing parameter converts to 0, and a
            // non-numeric string throws a FormatException.
            var value1 = System.Convert.ToInt32(parameter);
            // The comparison is strict. With parameter "1", a count of 2 shows the tab and a count
            // of 1 hides it.
            return count > value1 ? Visibility.Visible : Visibility.Collapsed;
        }/// <summary>
         /// Конвертация значения в источник. Преобразование выполняется только в режиме <see cref="F:System.Windows.Data.BindingMode.OneWayToSource"/> или <see cref="F:System.Windows.Data.BindingMode.TwoWay"/>.
         /// </summary>
         /// <param name="value">Значение, производимое целью привязки.</param>
         /// <param name="targetType">Тип преобразовываемого значения.</param>
         /// <param name="parameter">Используемый параметр конвертера.</param>
         /// <param name="culture">Информация о языке и региональных параметрах, используемая в преобразователе.</param>
         /// <returns>
         /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
         /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
         /// </returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Visibility cannot be mapped back to a count, so the source is never updated.
            return Binding.DoNothing;
        }
        #endregion
    }

    /// <summary>
    /// Класс-конвертер для видимости вкладок
    /// </summary>
    internal class IsAnalysisConverter : MultiConverterBase<IsAnalysisConverter>
    {
        #region Public Methods

        /// <summary>
        /// Конвертирует значение.
        /// </summary>
        /// <returns>
        /// Преобразованное значение.Если метод возвращает null, применяется допустимое значение null. Если метод возвращает <see cref="T:System.Windows.DependencyProperty"/>.
        /// <see cref="F:System.Windows.DependencyProperty.UnsetValue"/>, применяется значение свойства целевой зависимости.
        /// </returns>
        /// <param name="values">values[0] - Stages; values[1] - IsAnalysing</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is expected to be an InstrumentStage array. Any other type, or an unset
            // value while the binding is still resolving, yields false.
            var stages = values[0] as InstrumentStage[];
            if (stages == null)
            {
                return false;
            }
            // The result is true when no stage is LastCycleEndedWithoutAnalysisEnd. If such a
            // stage exists, the result follows values[1], and a non-bool values[1] counts as
            // false.
            return stages.All(s => s != InstrumentStage.LastCycleEndedWithoutAnalysisEnd) || values[1] is bool && (bool)values[1];
        }
        #endregion
    }
}

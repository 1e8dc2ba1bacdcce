/*
 * A one-way WPF value converter that formats any bound value into a localized resource template,
 * while edits flowing back leave the source untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Welnovel.Chromatogram.FormulaCalculator.Process.UI.Properties;

namespace Welnovel.Chromatogram.FormulaCalculator.Process.UI
{
    /// <summary>
    /// 对源和目标使用自定义逻辑。
    /// 将以下命名空间添加到文档中。
    ///     xmlns:cc="clr-namespace:Welnovel.Chromatogram.FormulaCalculator.Process.UI"
    /// </summary>
    public class FormulaKeyConverter : IValueConverter
    {
        private static FormulaKeyConverter _instance;
        /// <summary>
        /// Created on first access and reused afterwards, so bindings can share one stateless
        /// converter.
        /// </summary>
        public static FormulaKeyConverter Instance { get { return _instance?? (_instance = new FormulaKeyConverter()); } }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value formats as empty text rather than throwing.
            return string.Format(Resources.KeyConverter_Convert_Формула__0_, value);
        }

        //由目标转换到源
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing makes WPF skip the source update.
            return Binding.DoNothing;
        }
    }
}

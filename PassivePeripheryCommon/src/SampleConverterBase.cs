/*
 * Base for WPF value converters that format sample data. It derives from DependencyObject so that
 * the plugin it needs can be supplied through the bindable Master property, for example from XAML.
 * Subclasses implement both conversion directions.
 */
using System.Windows;
using System.Windows.Data;
using Welnovel.Panel.Periphery.Common;

namespace PassivePeripheryCommon
{
    /// <summary>
    /// Базовый класс расширяющего для вывода данных назвний проб
    /// </summary>
    abstract class SampleConverterBase: DependencyObject, IValueConverter
    {
        /// <summary>
        /// Плагин
        /// </summary>
        public static readonly DependencyProperty MasterProperty = DependencyProperty.Register("Master",
            typeof (IPeripheryPluginMaster), typeof(SampleConverterBase), new PropertyMetadata(null));

        /// <summary>
        /// Плагин
        /// </summary>
        public IPeripheryPluginMaster Master
        {
            // Null until something assigns Master, because the property is registered with a null
            // default.
            get { return (IPeripheryPluginMaster)GetValue(MasterProperty); }
            set { SetValue(MasterProperty, value); }
        }

        public abstract object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture);
        public abstract object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture);
    }
}

/*
 * Abstract base for value converters over Analysis data that gives each converter a Master
 * dependency property. Subclasses implement both conversion directions and can read Master while
 * converting.
 */
namespace AS2MOld
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using Welnovel.Panel.Periphery.Common;

    /// <summary>
    /// Базовый класс преобразователя данных, хранимых в <see cref="Analysis"/>.
    /// </summary>
    internal abstract class SampleConverterBase : DependencyObject, IValueConverter
    {

        /// <summary>
        /// Because the class is a DependencyObject, Master can be a binding target, so a converter
        /// declared as a XAML resource can receive the master through a binding. Master is null
        /// until one is set.
        /// </summary>
        public static readonly DependencyProperty MasterProperty = DependencyProperty.Register(
            "Master",
            typeof( IPeripheryPluginMaster ),
            typeof( SampleConverterBase ),
            new PropertyMetadata( default( IPeripheryPluginMaster ) ) );

        /// <summary>
        /// Ведущий объект.
        /// </summary>
        public IPeripheryPluginMaster Master
        {
            get => ( IPeripheryPluginMaster )GetValue( MasterProperty );
            set => SetValue( MasterProperty, value );
        }

        /// <inheritdoc />
        public abstract object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture);

        /// <inheritdoc />
        public abstract object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture);
    }
}

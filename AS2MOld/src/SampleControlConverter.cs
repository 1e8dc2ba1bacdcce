/*
 * Builds the control for editing the samples of a set of analyses. A multi-binding supplies the
 * plugin master first and a collection of analyses second, and the master is asked for an editor
 * over the analyses' SampleInfo values. Conversion back is not supported.
 */
namespace AS2MOld
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using Welnovel.Panel.Periphery.Common;
    using Welnovel.Panel.Periphery.Common.Helpers;

    /// <summary>
    /// Преобразователь информации о пробе анализа для получения интерфейса редактирования.
    /// </summary>
    internal class SampleControlConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            if ( values == null )
                return Binding.DoNothing;

            // Only the first two values are checked, and while either is still unset or null the
            // binding keeps its current target.
            if ( values
                .Take( 2 )
                .Any( value => value == DependencyProperty.UnsetValue || value == null ) )
                return Binding.DoNothing;

            var master = values[0] as IPeripheryPluginMaster;
            // The second value is cast to IEnumerable, and OfType skips items that are not
            // Analysis, so an empty or mixed list still reaches GetSampleEditor.
            var analyses = ( ( IEnumerable )values[1] ).OfType<Analysis>( );
            if ( master == null )
                return Binding.DoNothing;

            return master.GetSampleEditor( analyses.Select( a => a.SampleInfo).ToArray( )) as FrameworkElement;
        }

        /// <inheritdoc />
        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            // The three DoNothing entries leave every bound source unchanged.
            return new object[] { Binding.DoNothing, Binding.DoNothing, Binding.DoNothing };
        }
    }
}

/*
 * Builds column descriptors for numeric settings. Each column pairs a read-only numeric text block
 * with an editable numeric text box, and both are bound to the same property under
 * "PeripheralSettings." on the row's data context. An optional converter, shared by both bindings,
 * can be applied. SecToMinConverter is one such converter: it shows a stored count of seconds as
 * minutes and turns edited minutes back into whole seconds.
 */
using System.Windows;
using System.Windows.Data;
using Welnovel.Controls.Common;
using Welnovel.Controls.Common.DigitControls;
using Welnovel.Panel.Peripheral.Common.UI;
using Properties = Welnovel.PeripheryPlugin.Common.UI.Properties.Resources;

namespace Welnovel.PeripheryPlugin.Common.UI
{
    public static class ASColumnControls
    {
        /// <summary>
        /// Prefix added to every path, so callers pass paths relative to PeripheralSettings; e.g.
        /// path "Temp" binds to "PeripheralSettings.Temp".
        /// </summary>
        private const string startPath = "PeripheralSettings.";

        public static IColumnControl GetIntColumnControl(string name, string path, string id, IValueConverter converter = null)
        {
            return GetColumnControl(name, path, new IntTextBlock(), FormatedTextBlock<int>.ValueProperty, new IntTextBox(), DigitTextBox<int>.ValueProperty, id, converter);
        }

        /// <summary>
        /// Unlike the int variant the converter has no default, but null is still accepted here and
        /// means no conversion.
        /// </summary>
        public static IColumnControl GetDoubleColumnControl(string name, string path, string id, IValueConverter converter)
        {
            return GetColumnControl(name, path, new DoubleTextBlock(), FormatedTextBlock<double>.ValueProperty, new DoubleTextBox(), DigitTextBox<double>.ValueProperty, id, converter);
        }

        /// <summary>
        /// readObj becomes the column's display control and writeObj its editing control; each gets
        /// its own Binding on the same path.
        /// </summary>
        private static IColumnControl GetColumnControl(string name, string path, FrameworkElement readObj, DependencyProperty readProp, FrameworkElement writeObj, DependencyProperty writeProp, string id, IValueConverter converter)
        {
            var columnControl = new DefaultColumnControl {Name = name, Id = id};

	        // One-way, because the display control never writes back to the source.
	        var readBinding = new Binding(startPath + path) {Mode = BindingMode.OneWay};
	        if (converter != null)
		        readBinding.Converter = converter;
            BindingOperations.SetBinding(readObj, readProp, readBinding);
            columnControl.Control = readObj;

	        // Two-way, so edits flow back to the source; on this path the converter's ConvertBack
	        // is used.
	        var writeBinding = new Binding(startPath + path) {Mode = BindingMode.TwoWay};
	        if (converter != null)
		        writeBinding.Converter = converter;
            BindingOperations.SetBinding(writeObj, writeProp, writeBinding);
            columnControl.EditingControl = writeObj;

            return columnControl;
        }
    }

	public class SecToMinConverter: ValueConverter
	{
		private static SecToMinConverter _instance;
		public static SecToMinConverter Instance { 
			get
			{
				// Created on first access and reused after that.
				return _instance ?? (_instance = new SecToMinConverter());
			}
		}

		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The source must be a boxed int; e.g. 90 seconds becomes 1.5 minutes.
			return (int)value / 60.0;
		}

		public override object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The edited value must be a boxed double. E.g. 1.5 minutes gives 90 seconds, and
			// 0.0125 minutes gives 0.75, which rounds to 1. A midpoint such as 0.5 rounds away
			// from zero.
			return (int)System.Math.Round((double)value * 60, System.MidpointRounding.AwayFromZero);
		}
	}
}

using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Welnovel.Reference.Dialog.TableControls
{
    /// <summary>
    /// Turns XAML-serialized brush bytes into a Brush and back. Deriving from MarkupExtension lets
    /// it be used inline in bindings.
    /// </summary>
    internal class ArrayToBrushConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            // Null or empty bytes give no brush instead of a parse attempt.
            if (((byte[])value).Length == 0) return null;

            var memory = new MemoryStream((byte[])value);
            memory.Position = 0;

            try
            {
                // Valid XAML that is not a Brush yields null.
                return XamlReader.Load(memory) as Brush;
            }
            catch (Exception)
            {
                // Bad data shows a red error text in place of the brush instead of throwing from
                // the binding.
                return new VisualBrush(new TextBlock
                    {
                        Foreground = new SolidColorBrush(Colors.Red),
                        Text = Properties.Resources.ArrayToBrushConverter_LoadingError
                    });
            }
            
        }



        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var memory = new MemoryStream();
            // Produces the byte form that Convert reads back.
            XamlWriter.Save(value, memory);
            return memory.ToArray();
        }

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
        /// </summary>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        /// </returns>
        /// <param name="serviceProvider">Object that can provide services for the markup extension.</param>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The extension is itself the converter.
            return this;
        }

    }
}

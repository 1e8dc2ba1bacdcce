/*
 * Shows a bound method path as its bare file name, or a prompt text from resources when no method
 * is set; ConvertBack always returns null.
 */
using System;
using System.Globalization;
using System.IO;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Controls
{
    class MethodConverter : Common.Helpers.ConverterBase<MethodConverter>
    {
        static readonly string MethodNotChanged = Resources.MainControl_ChangeMethod;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var method = value as string;
            if (string.IsNullOrEmpty(method))
            {
                // Null or empty input shows the prompt, which is read from resources once into the
                // static field.
                return MethodNotChanged;
            }

            // For example "Methods\Oven.mthx" is shown as "Oven".
            return Path.GetFileNameWithoutExtension(method);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

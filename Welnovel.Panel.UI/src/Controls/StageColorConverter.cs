/*
 * Exposes SimpleStageColorConverter through ConverterBase with IsDark and IsLight left at false,
 * so stages get their base colors; ConvertBack does nothing.
 */
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    class StageColorConverter : ConverterBase<StageColorConverter>
    {
        readonly SimpleStageColorConverter _simpleConverter = new SimpleStageColorConverter();

        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Arguments pass through unchanged, so a null value gives null and a non-stage value
            // throws inside the inner converter.
            return _simpleConverter.Convert(value, targetType, parameter, culture);
        }

        public override object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}

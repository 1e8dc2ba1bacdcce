/*
 * Turns a numeric position bound from the view model into display text, looking up the listed
 * position codes in the LAS2 resources and showing any other code as its number; ConvertBack
 * parses edited text back into an integer.
 */
using System;
using System.Windows.Data;
using Welnovel.Periphery.LAS2.Properties;

namespace Welnovel.Periphery.LAS2.UI.Converters
{
    /// <summary>
    /// Position Converter loads position names from the Resources file.
    /// </summary>
    class PositionConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a boxed float, including null, leaves the target unchanged
            // through Binding.DoNothing.
            var position = value as float?;
            if(position == null)
                return Binding.DoNothing;
            int pos;
            // The float reaches the switch through its text form; for example 238f prints as
            // "238", which parses to 238 and selects the Position_Tap resource.
            int.TryParse(position.ToString(),out pos);
			
			string s = "";
            switch (pos)
            {
                case 0:
                    s = Resources.ResourceManager.GetString("Position_Home");
                    break;
                case 238:
                    s = Resources.ResourceManager.GetString("Position_Tap");
                    break;
                case 224:
                    s = Resources.ResourceManager.GetString("Position_WashingPort");
                    break;
                case 250:
                    s = Resources.ResourceManager.GetString("Mode_VialA");
                    break;
                case 251:
                    s = Resources.ResourceManager.GetString("Mode_VialB");
                    break;
                case 252:
                    s = Resources.ResourceManager.GetString("Mode_VialC");
                    break;
                case 253:
                    s = Resources.ResourceManager.GetString("Mode_VialD");
                    break;
                // Unlisted codes show the original float text, not the parsed integer.
                default:
                    s = position.ToString();
                    break;
            }
            return s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var strPosition = value as string;
            if (strPosition == null)
                return Binding.DoNothing;
            try
            {
                // Returns an int, so a resource name produced by Convert fails to parse here and
                // the source is left as it was.
                return int.Parse(strPosition);
            }
            catch (Exception)
            {
                return Binding.DoNothing;
            }
        }

        #endregion
    }
}

/*
 * Turns a channel's additional-info string into a short preview. Copy and subtraction entries
 * become a localized label plus the file name of their first '|' segment. Anything else passes
 * through unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    public class ChannelInfoPreview : Welnovel.Controls.Common.ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val4Convert = (string)value;
            if (string.IsNullOrEmpty(val4Convert))
            {
                return "";
            }
            string[] valSplitted = val4Convert.Split('|');
            // The copy test runs first and scans the whole string. So 'copy=run1.chrx|x' gives the
            // copy label followed by ': run1', even though it also contains .chrx.
            if (val4Convert.Contains("copy="))
            {
                return Resources.AdditionalInfoChannelCopyPreview + ": "
                       +Path.GetFileNameWithoutExtension(valSplitted[0].Replace("copy=", ""));
            }
            if (val4Convert.Contains("substraction=") || val4Convert.Contains(".chrx"))
            {
                return Resources.AdditionalInfoChannelSubstractionPreview + ": "
                       +Path.GetFileNameWithoutExtension(valSplitted[0].Replace("substraction=", ""));
            }
            return val4Convert;
        }
    }
}

/*
 * Converter that yields true only when the bound value equals ChannelGroup.Clipboard, through one
 * shared lazily created Instance.
 */
#region references

using System;
using System.Globalization;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Controls.Common;

#endregion

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    public class ChannelGroupToEnabled : ValueConverter
    {
        private static ChannelGroupToEnabled _instance;

        public static ChannelGroupToEnabled Instance
        {
            get
            {
                return _instance ?? (_instance = new ChannelGroupToEnabled());
            }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Equals on the enum returns false for null or for any other group, so Detector gives
            // false.
            return ChannelGroup.Clipboard.Equals(value);
        }
    }
}

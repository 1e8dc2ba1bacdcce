/*
 * Converts a ChannelGroup into its localized heading text.
 */
#region references

using System;
using System.Globalization;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Controls.Common;

#endregion

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    public class GroupConverter : ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed as ChannelGroup, so null throws NullReferenceException.
            switch ((ChannelGroup)value)
            {
                case ChannelGroup.Detector:
                    return Resources.GroupConverter_Convert_Детекторы;
                case ChannelGroup.Diagnostics:
                    return
                        Resources.GroupConverter_Convert_Диагностические_каналы;
                // Every value other than Detector and Diagnostics, including Clipboard and any
                // undefined value, gets the clipboard heading.
                default:
                    return
                        Resources.GroupConverter_Convert_Вставленные_из_буффера_обмена_каналы;
            }
        }
    }
}

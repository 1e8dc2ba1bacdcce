/*
 * Returns true when the bound ChannelViewGroupType equals the one given as the converter
 * parameter. Both are unboxed as that enum, so neither may be null.
 */
#region references

using System;
using System.Globalization;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using Welnovel.Analytic31.UserControls.Classes;

#endregion

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    public class ChannelViewGroupTypeConverter : ValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ChannelViewGroupType)value == (ChannelViewGroupType)parameter;
        }
    }
}

/*
 * Looks up the GroupChannel whose Group equals the bound value, or returns null if none does.
 * GroupChannels must be set before the first conversion.
 */
#region references

using System;
using System.Globalization;
using System.Linq;
using Welnovel.Controls.Common;

#endregion

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl
{
    public class GroupToGroupChannelConverter : ValueConverter
    {
        public GroupChannel[] GroupChannels { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GroupChannels.FirstOrDefault(a => a.Group.Equals(value));
        }
    }
}

/*
 * Turns a bound string into text about the active channels, passing the channel list from the
 * active profile's state and the string to ChromatographChannel.GetActiveChannelsString.
 */
using System;
using System.Globalization;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Profile;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    public class ChannelsViewConverter : ConverterBase<ChannelsViewConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ChromatographChannel.GetActiveChannelsString(ProfileManager.Instance.ActiveProfile.State.Channels, value as string);
        }
    }
}

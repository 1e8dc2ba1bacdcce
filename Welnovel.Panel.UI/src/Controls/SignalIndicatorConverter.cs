/*
 * Multi-value converter that picks an indicator brush. It expects at least four values: a device
 * first, a binding third and a channel string fourth. It shows GreenIcon when a channel of the
 * active profile that belongs to that device appears in the channel string, and NullIcon
 * otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Profile;

namespace Welnovel.Panel.UI.Controls
{
    internal class SignalIndicatorConverter : IMultiValueConverter
    {
        public Brush NullIcon { get; set; }
        public Brush GreenIcon { get; set; }

        public object Convert(object[] values, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (values.Length < 4)
                return NullIcon;

            var device = values[0] as ChromatographDevice;
            if (device == null)
                return NullIcon;

            var profile = ProfileManager.Instance.ActiveProfile;
            if (profile == null)
                return NullIcon;


            // values[1] is never read. The third value only needs to be a binding object.
            if (!(values[2] is BindingBase))
                return NullIcon;

            var channelStr = values[3] as string;

            // Only channels whose parameter's Tag is this exact device are considered.
            foreach (var channel in profile.Channels.Where(ch => ch.Param != null && ch.Param.Tag == device))
            {
                // The channel string is re-parsed for each candidate. The first matching Id
                // returns green.
                if (ChromatographChannel.GetChannelsStr(channelStr).Contains(channel.Id))
                    return GreenIcon;
            }

            return NullIcon;
        }

        /// <summary>
        /// Returns an empty array rather than throwing.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, CultureInfo culture)
        {
            return new object[0];
        }

        private readonly FrameworkElement _proxy = new FrameworkElement();
    }
}

/*
 * Builds a display name for a channel from the device that owns the channel's parameter.
 */
using System;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Analysing.Helpers
{
    public static class ChannelNameHelper
    {
        public static string GetChannelName(ChromatographChannel channel)
        {
            if (channel == null)
            {
                return null;
            }
            var param = channel.Param;
            // Tag holds the owning device once the parameter is added to a ChromatographDevice;
            // without it no name is built.
            if (param == null || param.Tag == null)
            {
                return null;
            }
            var device = (ChromatographDevice)param.Tag;
            // A device's only integrable parameter is named "Device-Number"; in every other case
            // the parameter name is appended, as in "Device-Number-ParamName".
            var name = device.Params.ToArray().Count(p => p.Info.Integrable) == 1 && param.Info.Integrable
                ? string.Format("{0}-{1}", channel.Device.Name, param.Id.DeviceNumber)
                : string.Format("{0}-{1}-{2}", channel.Device.Name, param.Id.DeviceNumber, param.Info.Name);
            // Strips ", " plus the units, so with units mV a name ending in ", mV" loses that
            // suffix.
            return name.Replace(", " + channel.Units, "");
        }
    }
}

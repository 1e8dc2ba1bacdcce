/*
 * Extension methods that send an OutputChannel's configuration to, or request it from, a device's
 * built-in web pages by issuing HTTP GET requests through HttpPoster to the device IP.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace Welnovel.AnalogTransmitter.Helpers
{
    public static class ChannelSerializationHelper
    {
        public static void Serialize(this OutputChannel channel, IPAddress ip)
        {
            // Each channel field becomes a query parameter: booleans as 1 or 0, the range as its
            // integer value, and RAWMode always 0. The response text is not examined.
            var str = string.Format("http://{0}/set_541.htm?AO_ChEnable={1}&AO_RANGE_C={2}&RAWMode={3}&AO_VALUE_TEST={4}&AO_VALUE_P={5}&AO_VALUE_S={6}&CHANNEL_NO={7}&ScaleMode={8}&ALIAS_CHANNEL=AO&Submit=Submit",
                                             ip,
                                             channel.IsEnabled ? 1 : 0,
                                             (Int32)channel.ChannelRange,
                                             0,
                                             channel.Value,
                                             channel.PowerOnValue,
                                             channel.SafeValue,
                                             channel.Number,
                                             channel.IsScaleEnabled ? 1 : 0);

            var re = HttpPoster.Post(str);
        }

        public static void Deserialize(this OutputChannel channel, IPAddress ip)
        {
            // Requests the configuration page for this channel's number.
            var str = string.Format("http://{0}/05_41.htm?CHANNEL_NO={1}", ip, channel.Number);
            var re = HttpPoster.Post(str);

            var match = Regex.Match(re, @"<INPUT type=""checkbox"" name=""AO_ChEnable""id=""AO_ChEnable"" value=""(1)""");
            var enabled = match.Groups[1];
        }
    }
}

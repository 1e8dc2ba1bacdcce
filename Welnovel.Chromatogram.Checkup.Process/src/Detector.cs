/*
 * Groups the channels of one detector and exposes a name derived from the first channel, plus
 * serial number and modification values held in each channel's Extras. Reads come from the first
 * channel; writes go to every channel.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public class Detector
    {
        private readonly IList<Channel> _channels;

        public Detector(IList<Channel> channelses)
        {
            _channels = channelses;

            // Requires a non-empty list; the name is taken from the first channel only.
            _name = GetDetectorName(_channels[0]);

            // Copies the first channel's serial number onto every channel so they agree.
            SerialNumber = SerialNumber;
        }

        public static string GetDetectorName(Channel channel)
        {
            if (string.IsNullOrEmpty(channel.Name)) return null;
            // Takes the leading run of non-digits followed by digits: "ABC12x" yields "ABC12",
            // while a name starting with a digit gives an empty string.
            var regex = new Regex(@"^(\D+\d+)");
            return regex.Match(channel.Name).Groups[0].Value;
        }

        readonly string _name;
        public string Name
        {
            get{ return _name; }
        }

        protected readonly Extra SerialNumberExtra = new Extra { Key = "SerialNumber", Name = "Serial number", Value = string.Empty };
        public string SerialNumber
        {
            get { return (string)_channels[0].Extras.Item(SerialNumberExtra).Value; }
            set
            {
                foreach (var channel in _channels)
                {
                    channel.Extras.Item(SerialNumberExtra).Value = value;
                }
            }
        }

        protected readonly Extra ModificationExtra = new Extra { Key = "Modification", Value = string.Empty };
        public string Modification
        {
            get { return (string)_channels[0].Extras.Item(ModificationExtra).Value; }
            set
            {
                foreach (var channel in _channels)
                {
                    channel.Extras.Item(ModificationExtra).Value = value;
                }
            }
        }
    }
}

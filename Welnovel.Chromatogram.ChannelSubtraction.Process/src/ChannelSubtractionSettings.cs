using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.ChannelSubtraction.Process
{
    /// <summary>
    /// Settings of the channel subtraction: the minuend channel of the current chromatogram, the
    /// subtrahend channel of a chromatogram file and the name of the difference channel.
    /// </summary>
    public class ChannelSubtractionSettings
    {
        public ChannelSubtractionSettings(Extras extras)
        {
            MinuendChannelName = new ExtraWrapper<string>(extras,
                new Extra
                {
                    Key = "MinuendChannelName",
                    Name = Properties.Resources.Extra_MinuendChannelName,
                    Value = ""
                });

            SubtrahendChromatogramPath = new ExtraWrapper<string>(extras,
                new Extra
                {
                    Key = "SubtrahendChromatogramPath",
                    Name = Properties.Resources.Extra_SubtrahendChromatogramPath,
                    Value = ""
                });

            SubtrahendChannelName = new ExtraWrapper<string>(extras,
                new Extra
                {
                    Key = "SubtrahendChannelName",
                    Name = Properties.Resources.Extra_SubtrahendChannelName,
                    Value = ""
                });

            DifferenceChannelName = new ExtraWrapper<string>(extras,
                new Extra
                {
                    Key = "DifferenceChannelName",
                    Name = Properties.Resources.Extra_DifferenceChannelName,
                    Value = ""
                });
        }

        public ExtraWrapper<string> MinuendChannelName { get; private set; }

        public ExtraWrapper<string> SubtrahendChromatogramPath { get; private set; }

        public ExtraWrapper<string> SubtrahendChannelName { get; private set; }

        public ExtraWrapper<string> DifferenceChannelName { get; private set; }

        /// <summary>
        /// Reper peaks found in both channels: the time in the minuend and the time in the subtrahend.
        /// </summary>
        public ObservableCollection<KeyValuePair<double, double>> ReperPoints { get; } = new ObservableCollection<KeyValuePair<double, double>>();
    }
}

/*
 * Represents one temperature fraction of a named channel, bounded by begin and end temperature and
 * time. A new fraction is open-ended: its end values are NaN and its name reads "T+".
 * SetPreviousFraction closes the earlier fraction at this one's start, so linking fractions in
 * order forms a contiguous chain. Default boiling values stay NaN until
 * SetDefaultBoilingPatameters is called.
 */
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Recognition.Process;
using Welnovel.Reference;
using TemperatureFractions;

namespace Welnovel.TemperatureFractions.Processor
{
    internal class TemperatureFraction
    {
        public string Name { get; set; }
        public string ChannelName { get; set; }
        public double BeginTime { get; set; }
        public double EndTime { get; set; }
        
        public double BeginTemperature { get; set; }
        public double EndTemperature { get; set; }
        public TemperatureFraction PreviousFraction { get; set; }
        public double DefaultBoilingTemperature { get; set; }
        public double DefaultBoilingTime { get; set; }

        public TemperatureFraction(string channelName, double beginTemperature, double beginTime)
        {
            ChannelName = channelName;
            BeginTemperature = beginTemperature;
            BeginTime = beginTime;
            EndTime = double.NaN;
            EndTemperature = double.NaN;
            PreviousFraction = null;
            // F0 rounds to a whole number, so a begin temperature of 180.4 gives "180+".
            Name = string.Format("{0:F0}+", BeginTemperature);
            DefaultBoilingTemperature = double.NaN;
            DefaultBoilingTime = double.NaN;
        }

        public void SetPreviousFraction(TemperatureFraction previousFraction)
        {
            // A null argument leaves PreviousFraction unchanged, which suits the first fraction.
            if (previousFraction == null) return;
            PreviousFraction = previousFraction;
            PreviousFraction.EndTemperature = BeginTemperature;
            PreviousFraction.EndTime = BeginTime;
            // This mutates the passed-in fraction. For example, a previous fraction starting at
            // 180 linked to one starting at 200 is renamed "180-200".
            PreviousFraction.Name = string.Format("{0:F0}-{1:F0}", PreviousFraction.BeginTemperature, PreviousFraction.EndTemperature);
        }

        public void SetDefaultBoilingPatameters(double temperature, double time)
        {
            DefaultBoilingTemperature = temperature;
            DefaultBoilingTime = time;
        }
    }
}

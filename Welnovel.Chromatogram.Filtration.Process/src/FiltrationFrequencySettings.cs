/*
 * Extends the channel-list settings with a "CutoffFrequency" double extra that defaults to 0.0.
 * The second-order plugin divides this value by each channel's sample frequency, and 0 makes the
 * filter leave the data unchanged.
 */
using Welnovel.Chromatogram.Filtration.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Filtration.Process
{
    public class FiltrationFrequencySettings : CommonFiltrationSettings
    {
        public ExtraWrapper<double> CutoffFrequency { get; private set; }

        public FiltrationFrequencySettings(Extras extras)
            : base(extras)
        {
            CutoffFrequency = new ExtraWrapper<double>(extras,
                new Extra
                {
                    Key = "CutoffFrequency",
                    Name = Resources.Extra_CutoffFrequency,
                    Value = 0.0
                });
        }
    }
}

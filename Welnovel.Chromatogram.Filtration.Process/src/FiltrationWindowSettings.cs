/*
 * Extends the channel-list settings with a "HalfWidth" integer extra that defaults to 0, which
 * Median and Gauss read. Left at 0, it gives a window of 1, below their minimum of 3, so the data
 * stays unchanged.
 */
using Welnovel.Chromatogram.Filtration.Process.Properties;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Filtration.Process
{
    public class FiltrationWindowSettings : CommonFiltrationSettings
    {
        public ExtraWrapper<int> HalfWidth { get; private set; }

        public FiltrationWindowSettings(Extras extras)
            : base(extras)
        {
            HalfWidth = new ExtraWrapper<int>(extras,
                new Extra
                {
                    Key = "HalfWidth",
                    Name = Resources.Extra_HalfWidth,
                    Value = 0
                });
        }
    }
}

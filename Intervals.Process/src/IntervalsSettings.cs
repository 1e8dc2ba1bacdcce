/*
 * Gives typed access to this process's stored settings, each property reading its key with a
 * default of an empty string or false. GroupIntervals holds the Base64 text that
 * Intervals.LoadFromString turns into the interval list.
 */
namespace Intervals
{
    using Welnovel.Chromatogram.BaseProcessSettings;
    using Welnovel.Chromatogram.Model;

    public class IntervalsSettings : BaseSettings
    {
        public string GroupIntervals
        {
            get { return Get("GroupIntervals", string.Empty); }
            set { Set("GroupIntervals", value); }
        }

        public bool IsSetPermanent
        {
            get { return Get("IsSetPermanent", false); }
            set { Set("IsSetPermanent", value); }
        }

        public bool IsIgnoreCalibration
        {
            get { return Get("IsIgnoreCalibration", false); }
            set { Set("IsIgnoreCalibration", value); }
        }

        public IntervalsSettings(string id, PluginData data, Extras settings)
            : base(id, data, settings)
        {
        }
    }
}

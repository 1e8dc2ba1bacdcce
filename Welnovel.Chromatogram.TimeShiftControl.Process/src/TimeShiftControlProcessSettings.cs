/*
 * Holds the one stored option for the time-shift check: which index of each peak's Doubles holds
 * its limit.
 */
namespace Welnovel.Chromatogram.TimeShiftControl.Process
{
    using Welnovel.Chromatogram.BaseProcessSettings;
    using Welnovel.Chromatogram.Model;

    public class TimeShiftControlProcessSettings : BaseSettings
    {
        #region Properties

        public int SelectedNumber
        {
            // Falls back to index 0 when no value has been stored.
            get => Get("SelectedNumber", 0);
            set => Set(value);
        }

        #endregion

        /// <inheritdoc />
        public TimeShiftControlProcessSettings(string id, PluginData data, Extras settings) : base(id, data, settings) { }
    }
}

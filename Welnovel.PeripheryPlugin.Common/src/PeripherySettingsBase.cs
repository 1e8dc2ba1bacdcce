/*
 * Holds per-device periphery settings with change notification from BasePropertyChanged.
 * ModeState, AnalysisState and Volume read through protected virtual hooks, and the two state
 * properties also write through them, so subclasses can redirect their storage. Volume has no
 * public setter; SetupVolume stores it and raises a change for Volume. AnalysisTime calls
 * OnAnalysisTimeChanged only when SetProperty reports a change. ToString builds a multi-line text
 * summary of the device name, vial number and volume.
 */
using System.ComponentModel;
using System.Text;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common.Properties;
using Welnovel.Panel.Peripheral.Common;

namespace Welnovel.PeripheryPlugin.Common
{
    public class PeripherySettingsBase : BasePropertyChanged, IPeripheralSettings
    {

        /// <summary>
        /// These fields are used only by the default hooks; a subclass that overrides both Get and
        /// Set for a state leaves its field unused, and neither state setter raises a change
        /// notification.
        /// </summary>
        private string _modeState;
        private string _analysisState;

        protected virtual string GetModeState()
        {
            return _modeState;
        }

        protected virtual void SetModeState(string value)
        {
            _modeState = value;
        }
        
        [Browsable(false)]
        public string ModeState
        {
            get { return GetModeState(); }
            set { SetModeState(value); }
        }

        protected virtual string GetAnalysisState()
        {
            return _analysisState;
        }

        protected virtual void SetAnalysisState(string value)
        {
            _analysisState = value;
        }

        public string AnalysisState
        {
            get { return GetAnalysisState(); }
            set { SetAnalysisState(value); }
        }

        [Browsable(false)]
        public IPeripheralDevice Device { get; set; }

        private int _startChannel;

        [Browsable(false)]
        public int StartChannel
        {
            get { return _startChannel; }
            set { SetProperty(ref _startChannel, value, nameof(StartChannel)); }
        }

        /// <summary>
        /// Defaults to 1; unlike StartChannel, the setter raises no change notification.
        /// </summary>
        private int _vialNumber = 1;

        [Browsable(false)]
        public int VialNumber
        {
            get { return _vialNumber; }
            set { _vialNumber = value; }
        }

        [Browsable(false)]
        public double Volume
        {
            get { return GetVolume(); }
        }

        protected virtual double GetVolume()
        {
            return _volume;
        }

        /// <summary>
        /// The notification names Volume even when a subclass overrides GetVolume, so bound readers
        /// then see GetVolume's result, not necessarily this stored value.
        /// </summary>
        public void SetupVolume(double value)
        {
            SetProperty(ref _volume, value, nameof(Volume));
        }

        private double _volume;

        public const string AnalysisTimeStr = "AnalysisTime";
        private double _analysisTime;

        public double AnalysisTime
        {
            get { return _analysisTime; }
            set
            {
                if (SetProperty(ref _analysisTime, value, AnalysisTimeStr))
                {
                    OnAnalysisTimeChanged();
                }
            }
        }

        /// <summary>
        /// Hook for subclasses, run after a real change to AnalysisTime, so setting the same value
        /// again does not trigger it.
        /// </summary>
        protected virtual void OnAnalysisTimeChanged() { }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // Device is read once into a local so the null check and the name lookup use the same
            // reference.
            var device = Device;
            if (device == null)
            {
                sb.AppendLine("[UFO]");
            }
            else
            {
                sb.AppendLine(string.Format("[{0}]", device.Name));
            }

            // Labels come from localized resources; Volume goes through GetVolume, so an override
            // is reflected here.
            sb.AppendLine(string.Format("\t{0} : {1}", Resources.PeripherySettingsBase_ToString_Номер_виалы, VialNumber));
            sb.AppendLine(string.Format("\t{0} : {1}", Resources.PeripherySettingsBase_ToString_Объём, Volume));
            return sb.ToString();
        }
    }
}

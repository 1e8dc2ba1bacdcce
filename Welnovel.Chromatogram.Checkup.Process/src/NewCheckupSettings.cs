/*
 * Holds checkup settings for one chromatogram, split into common and per-detector parts, both
 * persisted as serialized strings in the process Extras under the Checkup group. The constructor
 * restores them, links the common settings into the detector settings and forwards changes of
 * certain common properties to every detector entry. Edits are written back after a short delay by
 * timers that change trackers restart.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Checkup.Process.Helpers;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Reference.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public class NewCheckupSettings: Welnovel.Reference.Helpers.NotifyPropertyChanged
    {
        private readonly Extras _processExtras;

        [XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        public Welnovel.Chromatogram.Model.Chromatogram Chromatogram { get; private set; }
        [XmlIgnore]
        public string ProjectPath { get; private set; }
        [XmlIgnore]
        public string ChromatogramPath { get; private set; }
        
        private readonly DetectorsSettings _detectorsSettings;
        private readonly CommonSettings _commonSettings;

        public const string Group = "Checkup";

        public NewCheckupSettings(Extras processExtras, Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            Chromatogram = chromatogram;
            ChromatogramPath = ChromatogramFileNameHelper.GetChromatogramFileName(Chromatogram);
            // ChromatogramPath must be set first, since ProjectPath is computed from its
            // directory.
            ProjectPath = ProjectManager.AdjustToProjectsPath(Path.GetDirectoryName(ChromatogramPath));
            // Must be assigned before the deserialization below, because both string properties
            // read from it.
            _processExtras = processExtras;
            // When deserialization yields null, fresh default settings are used.
            _commonSettings = ToStringSerializer.Deserialize<CommonSettings>(CommonSettingsStr) ?? new CommonSettings();
            _detectorsSettings = ToStringSerializer.Deserialize<DetectorsSettings>(DetectorsSettingsStr) ?? new DetectorsSettings();
            // Gives the detector settings access to the shared common settings.
            _detectorsSettings.CommonSettings = _commonSettings;
            _commonSettings.PropertyChanged += (sender, args) =>
            {
                // Only these three property names trigger a refresh of each detector's derived
                // values; other changes are ignored here.
                switch (args.PropertyName)		
                {		
                    case "Document":
                        {
                            _detectorsSettings.All(ds => ds.UpdateDocument());
                            break;
                        }
                    case "InstrumentType":
                        {
                            _detectorsSettings.All(ds => ds.UpdateInstrumentType());
                            break;
                        }		
                    case "PressureUnits":
                        {
                            _detectorsSettings.All(ds => ds.UpdatePressure());
                            break;
                        }
                }
            };

            // Each timer starts idle; every tracked change restarts it with a 100 ms due time and
            // no period, so a burst of edits produces one serialization 100 ms after the last. The
            // write runs on a thread-pool thread.
            var commonTimer = new Timer(state => CommonSettingsStr = ToStringSerializer.Serialize(_commonSettings));
            new Welnovel.Reference.Helpers.ChangeTracker(_commonSettings).Changed += (sender, args) => commonTimer.Change(100, 0);
            var detectorsTimer = new Timer(state => DetectorsSettingsStr = ToStringSerializer.Serialize(_detectorsSettings));
            new Welnovel.Reference.Helpers.ChangeTracker(_detectorsSettings).Changed += (sender, args) => detectorsTimer.Change(100, 0);
        }

        public CommonSettings CommonSettings
        {
            get { return _commonSettings; }
        }

        private string CommonSettingsStr
        {
            // The key comes from the executing accessor, with an empty string as default and the
            // Checkup group passed on reads.
            get { return CheckupExtraHelper.GetValue(_processExtras, MethodBase.GetCurrentMethod(), "", Group, ""); }
            set { CheckupExtraHelper.SetValue(_processExtras, MethodBase.GetCurrentMethod(), value); }
        }

        public DetectorsSettings DetectorsSettings
        {
            get { return _detectorsSettings; }
        }

        private string DetectorsSettingsStr
        {
            get { return CheckupExtraHelper.GetValue(_processExtras, MethodBase.GetCurrentMethod(), "", Group, ""); }
            set { CheckupExtraHelper.SetValue(_processExtras, MethodBase.GetCurrentMethod(), value); }
        }
    }
}

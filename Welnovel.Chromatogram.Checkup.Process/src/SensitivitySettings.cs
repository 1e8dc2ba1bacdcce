/*
 * Sensitivity-check settings are kept as a view over two extras stores, ProcessExtras and
 * ChromatogramExtras, each value addressed through an Extra descriptor. The chromatograms used for
 * the calculation are stored as one semicolon-joined string and exposed as a sequence.
 * Construction adds the current chromatogram's file name to that list. Instrument type is
 * forwarded to a NoiseSettings instance that is built lazily over the same process extras and
 * chromatogram.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public class SensitivitySettings : SettingsBase
    {
        /// <summary>
        /// Each descriptor carries the key passed to Item plus a default Value; the getters cast to
        /// bool or string, so these defaults fix the expected types.
        /// </summary>
        protected readonly Extra CalcCalibrationChromatogramsExtra = new Extra { Key = "CalcCalibrationChromatograms", Name = Properties.Resources.SensitivitySettings_CalcCalibrationChromatogramsExtra, Value = true };
        protected readonly Extra BaseLineChromatogramExtra = new Extra { Key = "BaseLineChromatogram", Name = "Хроматограмма холостого хода", Value = string.Empty };
        protected readonly Extra LoadLatestBaseLineExtra = new Extra { Key = "LoadLatestBaseLine", Name = "Загружать последнюю по дата хроматограмму холостого хода", Value = false };
        protected readonly Extra ChromatogramsForCalcExtra = new Extra { Key = "ChromatogramsForCalc", Name = "Хроматограммы для расчёта поверки", Value = null };

        private NoiseSettings _noiseSettings;

        public SensitivitySettings(Extras processExtras, Model.Chromatogram chromatogram) : base(processExtras, chromatogram)
        {
            // Init is called before any extras are read below.
            Init();

            var currentChromatogramFileName = Helpers.ChromatogramFileNameHelper.GetChromatogramFileName(chromatogram);
            var chromatograms = Chromatograms.ToArray();

            // The name is appended only when missing, so no duplicate is added: stored "a;b" with
            // current file "c" becomes "a;b;c", while current file "b" leaves it unchanged.
            if (chromatograms.Contains(currentChromatogramFileName))
            {
                return;
            }

            Chromatograms = new List<string>(chromatograms) { currentChromatogramFileName };
        }

        public bool CalcCalibrationChromatograms
        {
            get { return (bool)ProcessExtras.Item(CalcCalibrationChromatogramsExtra).Value; }
            set
            {
                ProcessExtras.Item(CalcCalibrationChromatogramsExtra).Value = value;
                PropertyChanged.Raise(this, "CalcCalibrationChromatograms");
            }
        }

        public string BaseLineChromatogram
        {
            get { return (string)ChromatogramExtras.Item(BaseLineChromatogramExtra).Value; }
            set
            {
                ChromatogramExtras.Item(BaseLineChromatogramExtra).Value = value;
                PropertyChanged.Raise(this, "BaseLineChromatogram");
            }
        }

        public bool LoadLatestBaseLine
        {
            get { return (bool)ProcessExtras.Item(LoadLatestBaseLineExtra).Value; }
            set
            {
                ProcessExtras.Item(LoadLatestBaseLineExtra).Value = value;
                PropertyChanged.Raise(this, "LoadLatestBaseLine");
            }
        }

        public string ChromatogramsForCalc
        {
            get { return (string)ChromatogramExtras.Item(ChromatogramsForCalcExtra).Value; }
            set
            {
                ChromatogramExtras.Item(ChromatogramsForCalcExtra).Value = value;
                PropertyChanged.Raise(this, "ChromatogramsForCalc");
            }
        }

        public IEnumerable<string> Chromatograms
        {
            get
            {
                // A null or empty stored string yields no names instead of the single empty name
                // that Split would return.
                return !string.IsNullOrEmpty(ChromatogramsForCalc) ? ChromatogramsForCalc.Split(';') : new string[0];
            }
            // Writing goes through ChromatogramsForCalc, so that property's change notification is
            // raised; an empty sequence stores "".
            set { ChromatogramsForCalc = string.Join(";", value); }
        }

        public string InstrumentType
        {
            get { return NoiseSettings.InstrumentType; }
            set { NoiseSettings.InstrumentType = value; PropertyChanged.Raise(this, "InstrumentType"); }
        }

        public NoiseSettings NoiseSettings
        {
            // Created on first access and reused afterwards, so InstrumentType reads and writes
            // reach the same instance.
            get { return _noiseSettings ?? (_noiseSettings = new NoiseSettings(ProcessExtras, Chromatogram)); }
        }

        public override event PropertyChangedEventHandler PropertyChanged;
    }
}

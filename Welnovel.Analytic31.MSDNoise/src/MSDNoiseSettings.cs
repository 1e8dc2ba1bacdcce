/*
 * Holds the parameters that the noise calculation reads, plus a fixed list of analysis presets,
 * the selected preset and free-text report fields. The constructor fills the preset list before it
 * selects preset 815, because that selection looks the preset up in the list and sets AnalyseType,
 * which ISQCalc reads without a null check. Most property setters raise a change notification
 * named after the property. UserSettings saves and restores only the editable presets, as a Base64
 * string.
 */
namespace Welnovel.Analytic31.MSDNoise
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Calculation;
    using Chromatogram.Model;
    using Chromatogram.Model.Helpers;
    using CommonClasses;

    /// <summary>
    ///     Настройки для расчета МСД ШУМ
    /// </summary>
    public class MSDNoiseSettings : BaseSettings, ISmartReportExtensionSettings
    {
        /// <summary>
        /// Defaults to no smoothing. ISQCalc also forces no smoothing whenever the selected preset
        /// is read-only, so this value matters only for the editable preset.
        /// </summary>
        private SignalSmooting _smoothing = SignalSmooting.None;
        private double _ionogramWidth;
        private int _countNoisePoints;
        private int _selectedAnalyseId;
        private AnalyseType _analyseType;

        private IEnumerable<ReportTemplate> _reportTemplates;

        /// <summary>
        /// These report fields start as empty strings rather than null, so reading them before they
        /// are set gives text.
        /// </summary>
        private string _chromatograph = string.Empty;
        private string _msdSerialNumber = string.Empty;
        private string _column = string.Empty;

        public MSDNoiseSettings()
        {
            // These defaults equal the values ISQCalc forces for read-only presets. A width of 0.1
            // means 0.1 / 0.01 = 10 shifted mass windows.
            _ionogramWidth = 0.1;
            _countNoisePoints = 100;

            // Registers the chromatogram type values, using their ToString text as display names.
            Init(a => a.ToString(), Enum.GetValues(typeof(MSDNoiseChromatogramType)));

            // The list must exist before the first AddAnalyse call. It must also be filled before
            // SelectedAnalyseId is set, because that setter calls First(), which throws on an
            // empty list.
            AnalyseTypes = new List<AnalyseType>();

            // Presets take the mass, the expected retention time in minutes and an Id. The Ids are
            // persisted selections, so they must stay unique and unchanged.
            AddAnalyse(Properties.Resources.MSDNoiseSettings_MSDNoiseSettings_Октафторнафталин__колонка_15_м, 272.0, 3.5, 815);
            AddAnalyse(Properties.Resources.MSDNoiseSettings_MSDNoiseSettings_Октафторнафталин__колонка_30_м, 272.0, 5.5, 830);
            AddAnalyse(Properties.Resources.MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__колонка_15_м, 284.0, 6, 615);
            AddAnalyse(Properties.Resources.MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__колонка_30_м, 284.0, 10, 630);
            AddAnalyse(Properties.Resources.MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__м_з_286___колонка_15_м, 286.0, 6, 6015);
            AddAnalyse(Properties.Resources.MSDNoiseSettings_MSDNoiseSettings_Гексахлорбензол__м_з_286___колонка_30_м, 286.0, 10, 6030);
            AddAnalyse(Properties.Resources.MSDNoiseSettings_MSDNoiseSettings_Бензофенон__колонка_15_м, 183.0, 6, 115);
            AddAnalyse(Properties.Resources.MSDNoiseSettings_MSDNoiseSettings_Бензофенон__колонка_30_м, 183.0, 10, 130);
            // The only editable preset; its Id 0 is what UserSettings serialises and restores.
            AddAnalyse(Properties.Resources.MSDNoiseSettings_MSDNoiseSettings_Пользовательский, 108.0, 5.99810015875846, 0).IsReadOnly = false;
            // Setting this also sets AnalyseType to the matching preset. Without it, AnalyseType
            // would stay null.
            SelectedAnalyseId = 815;
        }

        /// <summary>
        /// Each new preset is read-only. The preset is returned so that the caller can change it
        /// afterwards, as the constructor does for the user preset.
        /// </summary>
        private AnalyseType AddAnalyse(string name, double mass, double time, int id)
        {
            var result = new AnalyseType { Name = name, Mass = mass, Time = time, Id = id, IsReadOnly = true };
            AnalyseTypes.Add(result);
            return result;
        }

        [Browsable(false)]
        public List<AnalyseType> AnalyseTypes { get; private set; }
        
        public string UserSettings
        {
            get
            {
                // Only editable presets are saved.
                return Serializer.SerializeToBase64String(AnalyseTypes.Where(a => !a.IsReadOnly).ToArray());
            }

            set
            {
                try
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }
                    
                    // Malformed input throws here and ends up in the catch below. A null array
                    // would throw in the foreach and be caught the same way, so in both cases no
                    // preset is changed.
                    var analyseTypes = Serializer.DeserializeFromBase64String<AnalyseType[]>(value);

                    foreach (var analyseType in analyseTypes)
                    {
                        // Only existing editable presets with a matching Id are updated. Unknown
                        // Ids are ignored, and bad input is logged rather than thrown.
                        var at = AnalyseTypes.FirstOrDefault(a => a.Id == analyseType.Id && !a.IsReadOnly);

                        if (at != null)
                        {
                            at.CopyFrom(analyseType);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    StaticLog.Log(ex, true);
                }
            }
        }

        public SignalSmooting Smoothing
        {
            get { return _smoothing; }
            set
            {
                _smoothing = value;
                OnPropertyChanged("Smoothing");
            }
        }

        public double IonogramWidth
        {
            get { return _ionogramWidth; }
            set
            {
                // The width is not range-checked. ISQCalc runs width / 0.01 window iterations,
                // treats exactly 1 as a single unit-mass window, and above 0.5 skips windows whose
                // peak exceeds the coarse channel's maximum.
                _ionogramWidth = value;
                OnPropertyChanged("IonogramWidth");
            }
        }

        public int CountNoisePoints
        {
            get { return _countNoisePoints; }
            set
            {
                // The minimum is 30 noise points. The NaN check never triggers for an int.
                _countNoisePoints = double.IsNaN(value) ? 100 : Math.Max(value, 30);
                OnPropertyChanged("CountNoisePoints");
            }
        }

        public bool IsSTD
        {
            // This is fixed at true, so ISQCalc always passes true to the signal-to-noise and
            // noise-area helpers.
            get { return true; }
        }

        public int SelectedAnalyseId
        {
            get { return _selectedAnalyseId; }

            set
            {
                // The Id is stored before the lookup, so the getter returns exactly what was
                // assigned.
                _selectedAnalyseId = value;

                var at = AnalyseTypes.FirstOrDefault(a => a.Id == value);

                // An unknown Id falls back to the first preset, while the stored Id remains the
                // unknown value.
                AnalyseType = at ?? AnalyseTypes.First();
                
                OnPropertyChanged("SelectedAnalyseId");
            }
        }

        public override SettingsType SettingsType { get { return SettingsType.AnalysisWithCharacteristic; } }

        public override string IdCalculation { get { return MSDNoiseExtension.ExtensionID; } }

        [Browsable(false)]
        public IEnumerable<ReportTemplate> ReportTemplates
        {
            get
            {
                // Created lazily once and cached.
                return _reportTemplates ?? (_reportTemplates = new[]
                    {
                        new ReportTemplate(Properties.Resources.MSDNoiseSettings_ReportTemplates_По_умолчанию, Properties.Resources.DefaultMSDNoise)
                    });
            }
        }

        public string Chromatograph
        {
            get { return _chromatograph; }
            set { _chromatograph = value; OnPropertyChanged("Chromatograph");}
        }

        public string MSDSerialNumber
        {
            get { return _msdSerialNumber; }
            set { _msdSerialNumber = value; OnPropertyChanged("MSDSerialNumber");}
        }

        public string Column
        {
            get { return _column; }
            set { _column = value; OnPropertyChanged("Column"); }
        }

        [Browsable(false)]
        public AnalyseType AnalyseType
        {
            get { return _analyseType; }
            // The setter is private, so AnalyseType changes only through SelectedAnalyseId. It is
            // the preset object itself, so edits to it change the entry in AnalyseTypes.
            private set { _analyseType = value; OnPropertyChanged("AnalyseType");}
        }
    }
}

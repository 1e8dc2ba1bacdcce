/*
 * Holds the settings of a combined report: a name, an ordered observable list of calculation
 * sections, and several flags and a string value, each of which raises a property-change
 * notification when set. The constructor registers display strings for GasChromatogramType, fills
 * the catalogue of section ids that can be added, maps retired ids to their replacements, and
 * seeds Calculations with the default sections. CalculationsAsString converts the section list to
 * and from text through CombineHelper. The lookups by id use reflection to find a class by name in
 * the calculations namespace and call its static DefaultSettings or ParametersByName. The report
 * template list is built once, from the extension name and the default template held in resources.
 */
using System;
using System.Collections.Generic;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Quantitation.Process;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.Combine
{
    /// <summary>
    /// Settings for the combined report; the section list is observable so bound views update when
    /// it changes.
    /// </summary>
    public class CombineSettings : BaseSettings, ISmartReportExtensionSettings
    {
        /// <summary>
        /// Written into each CombineSettingsStore at creation.
        /// </summary>
        public const int Version = 1;

        private string _settingsName;
        private ObservableCollection<CalculationSettings> _calculations;

        #region Свойства

        /// <summary>
        /// Each setter in this class raises its notification on every assignment, even when the new
        /// value equals the old one.
        /// </summary>
        public string SettingsName
        {
            get { return _settingsName; }
            set
            {
                _settingsName = value;
                OnPropertyChanged("SettingsName");
            }
        }

        /// <summary>
        /// Replacing the collection raises a change for Calculations but not for
        /// CalculationsAsString. Code that still holds the old collection will not see later edits.
        /// </summary>
        public ObservableCollection<CalculationSettings> Calculations
        {
            get { return _calculations; }
            set
            {
                _calculations = value;
                OnPropertyChanged("Calculations");
            }
        }

        List<string> _allCalcIds;
        /// <summary>
        /// Setting this replaces the whole catalogue. An id in it that names no class in the
        /// calculations namespace makes GetCalculationSettings return null.
        /// </summary>
        public List<string> AllCalcIds
        {
            get { return _allCalcIds; }
            set { _allCalcIds = value; OnPropertyChanged("AllCalcIds"); }
        }
        Dictionary<string, string> _oldCalcIds2New;
        /// <summary>
        /// Keys are retired section ids and values are their replacements. Both replacements set in
        /// the constructor also appear in AllCalcIds, so a replacement can be offered from that
        /// list.
        /// </summary>
        public Dictionary<string, string> OldCalcIds2New
        {
            get { return _oldCalcIds2New; }
            set { _oldCalcIds2New = value; OnPropertyChanged("OldCalcIds2New"); }
        }
        /// <summary>
        /// The getter serializes the current collection on every read, so the string reflects later
        /// edits to the sections. No serialized copy is kept.
        /// </summary>
        public string CalculationsAsString
        {
            get
            {
                return CombineHelper.SaveCalculationsAsString(Calculations);
            }
            // Refills the existing collection in place rather than replacing it, so views bound to
            // Calculations keep their binding; Calculations must not be null here.
            set
            {
                // Parsing happens before Clear, so if LoadCalculationsFromString throws, the
                // existing sections stay as they were.
                var calculations = CombineHelper.LoadCalculationsFromString(value);
                // Bound views receive a reset from Clear, then one insert for each parsed section.
                // An empty parsed result leaves Calculations empty.
                Calculations.Clear();

                foreach (var calc in calculations)
                    Calculations.Add(calc);
                // Only CalculationsAsString is notified, because the Calculations property still
                // refers to the same collection instance.
                OnPropertyChanged("CalculationsAsString");
            }
        }

        private bool _isTestMode;
        public bool IsTestMode
        {
            get { return _isTestMode; }
            set
            {
                _isTestMode = value;
                OnPropertyChanged("IsTestMode");
            }
        }
        private bool _isNotRound;
        public bool IsNotRound
        {
            get { return _isNotRound; }
            set
            {
                _isNotRound = value;
                OnPropertyChanged("IsNotRound");
            }
        }

        private bool _isPreviewInBrowser;
        public bool IsPreviewInBrowser
        {
            get { return _isPreviewInBrowser; }
            set
            {
                _isPreviewInBrowser = value;
                OnPropertyChanged("IsPreviewInBrowser");
            }
        }

        private string _passwordLims;
        public string PasswordLims
        {
            get => _passwordLims;
            set
            {
                _passwordLims = value;
                OnPropertyChanged("PasswordLims");
            }
        }

        #endregion

        #region Конструктор

        /// <summary>
        /// Calculations is assigned last, after the catalogue and the retired-id map. Each instance
        /// gets its own list, its own map and fresh default sections.
        /// </summary>
        public CombineSettings()
        {
            // Registers every GasChromatogramType value with its display string.
            Init(a => ((Enum) a).ConvertToString(), System.Enum.GetValues(typeof(GasChromatogramType)));

            // The full set of section ids offered for adding; each id must match a class name in
            // the Calculations namespace to be resolved.
            AllCalcIds = new List<string>
            {
                "ReportHeader",
                "Gost10679_2019",
                "Gost10679_2019_1",
                "Gost27577_2000",
                "Gost34858_2022",
                "Astm2421_2021",
                "Gost28656_2019",
                "Gost55598_2013",
                "Gost31369_2008",
                "Gost31369_2021",
                "Gost31371_7_2020",
                "Gost31371_7_2020_1",
                "Gost32507_2013b",
                "Gost32507_35_2013b",
                "Astm7900_0_2018",
                "Astm7900_35_2018",
                "Astm7900_0_2025",
                "Astm7900_35_2025",
                "En15199_4_0_2015",
                "En15199_4_35_2015",
                "Gost32507_2013a",
                "Gost32918_2014",
                "Gost33012_2014b",
                "Gost34704_2020",
                "Gost34723_2021",
                "Gost34723_2021_1",
                "Mvi263_12",
                "Gost52087_2018",
                "Gost53367_2009",
                "Gost54484_2011",
                "Gost57851_1_2017",
                "Gost57851_2_2017",
                "Gost57851_3_2017",
                "Gost57975_1_2017",
                "Astm2598_16",
                "Astm2887_22",
                "Astm2887_24",
                "Astm3588_98",
                "Astm5307_07",
                "Astm5442_17",
                "Astm6352_19",
                "Astm6352_24",
                "Astm6729_20",
                "Astm6730_19",
                "Astm6733_01",
                "Astm5134_13",
                "Astm7096_19",
                "Astm7096_25",
                "Astm7169_18",
                "Astm7169_23",
                "Astm7213_15",
                "Astm7213_23",
                "Astm7500_15",
                "Astm7500_24",
                "En589_2008",
                "En13132_2012",
                "En15199_2_2020",
                "En15199_3_2021",
                "En27941",
                "Iso6974_2000",
                "Iso8973",
                "Iso15403",
                "Mi131_2014_18560",
                "MI_313939_31_665_2023",
                "RRaldeza59_2010",
                "Sto03776_2016",
                "StoRaldeza55A",
                "StoRaldeza55B",
                "StoRaldeza56",
                "InstrumentMethod",
                "InputData",
                "MainResult",
                "MainCalibration",
                "Convergence",
                "ChromatogramChart",
                "UserSignature",
                "Lims"
            };//Всплывающий список

            //Устаревшие стандарты, предлагется — заменить из списка
            OldCalcIds2New = new Dictionary<string, string>
            {
                { "Astm2887_16", "Astm2887_22" },
                {"Mi131_2024_47968", "MI_313939_31_665_2023"}
            };

            // New settings start from the default section list, never an empty one.
            Calculations = DefaultCalculations();
        }

        /// <summary>
        /// Builds new instances on every call, so callers never share section objects; order here
        /// is report order.
        /// </summary>
        public static ObservableCollection<CalculationSettings> DefaultCalculations()
        {
            // This builds twelve sections. ReportEngine, DataPreparation and CommonInfo are in
            // this list but not in AllCalcIds, so they are not among the ids offered for adding.
            return new ObservableCollection<CalculationSettings>
            {
                ReportEngine.DefaultSettings(),
                DataPreparation.DefaultSettings(),
                ReportHeader.DefaultSettings(),
                CommonInfo.DefaultSettings(),
                InstrumentMethod.DefaultSettings(),
                MainCalibration.DefaultSettings(),
                MainResult.DefaultSettings(),
                InputData.DefaultSettings(),
                Convergence.DefaultSettings(),
                ChromatogramChart.DefaultSettings(),
                UserSignature.DefaultSettings(),
                Lims.DefaultSettings()
            };
        }

        #endregion

        public CalculationSettings GetCalculationSettings(string id)
        {
            // Returns null for an unknown id or a class without DefaultSettings; DefaultSettings
            // is invoked as static.
            Type type = Type.GetType(CombineExtension.NamespaceCalculations + "." + id);
            // Type.GetType without an assembly-qualified name searches only the calling assembly
            // and the core library, and it matches case-sensitively. For example, "Lims" resolves
            // to NamespaceCalculations + ".Lims", while "lims" gives null.
            if (type == null) return null;
            // GetMethod by name alone finds only public methods. It throws AmbiguousMatchException
            // if the class declares more than one public DefaultSettings overload.
            MethodInfo method = type.GetMethod("DefaultSettings");
            if (method == null) return null;
            // Invoke with a null target throws if the method found is an instance method. The cast
            // throws InvalidCastException if the result is not a CalculationSettings.
            return (CalculationSettings) method.Invoke(null, null);
        }

        public ObservableCollection<Parameter> GetCalculationParameters(string id, string name)
        {
            // The class is resolved the same way as in GetCalculationSettings, so the same
            // assembly and case rules apply to id.
            Type type = Type.GetType(CombineExtension.NamespaceCalculations + "." + id);
            if (type == null) return null;
            // ParametersByName is invoked as static; null means the id or method was not found.
            MethodInfo method = type.GetMethod("ParametersByName");
            if (method == null) return null;
            // name is passed as the only argument, so ParametersByName must take exactly one
            // parameter; any other count makes Invoke throw TargetParameterCountException.
            return (ObservableCollection<Parameter>) method.Invoke(null, new object[] { name });
        }




        /// <summary>
        /// This is a fixed value and does not depend on any setting in this class.
        /// </summary>
        public override SettingsType SettingsType
        {
            get => SettingsType.Common;
        }

        /// <summary>
        /// The calculation id is the extension's own id rather than a section id, so it never
        /// matches an entry in AllCalcIds.
        /// </summary>
        public override string IdCalculation => CombineExtension.CombineExtensionId;

        /// <summary>
        /// Stays null until ReportTemplates is first read, then holds the one-element array built
        /// there. Browsable(false) keeps that property out of property grids.
        /// </summary>
        private IEnumerable<ReportTemplate> _reportTemplates;

        /// <summary>
        /// Created lazily once and then reused.
        /// </summary>
        [Browsable(false)]       
        public IEnumerable<ReportTemplate> ReportTemplates => _reportTemplates ?? (_reportTemplates =
                new[] { new ReportTemplate(Properties.Resources.ExtensionName, Properties.Resources.DefaultFrx) });
    }
}

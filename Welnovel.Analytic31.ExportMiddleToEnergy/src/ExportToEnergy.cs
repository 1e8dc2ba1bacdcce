/*
 * Exports one chromatography result into a transformer's oil-analysis database and then restarts
 * the diagnostics application on that transformer. AnalyseExport loads the application's config
 * file and the database path from the registry, then opens the shared static Connection. It fills
 * an Analyse record gas by gas from the peaks whose names appear in the configured lists, and
 * either updates the record with the same analysis date or inserts a new one. Lookup helpers turn
 * operators, reasons, factors and the transformer into keys, adding any missing operators and
 * reasons. RunEnergy must come after AnalyseExport, because it queries through the still-open
 * Connection before it closes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Welnovel.Analytic31.ExportMiddleToEnergy.Helpers;
using System.IO;
using System.Configuration;
using System.Globalization;
using System.Diagnostics;
using Welnovel.Analytic31.CommonClasses;
using Process = System.Diagnostics.Process;

namespace Welnovel.Analytic31.ExportMiddleToEnergy
{
    /// <summary>
    /// All state is static. The class holds one loaded configuration and one connection at a time,
    /// and every export shares and replaces them.
    /// </summary>
    public static class ExportToEnergy
    {
        /// <summary>
        /// Opened by AnalyseExport, used by every query helper below and closed only by RunEnergy.
        /// The helpers never open it themselves, so they rely on an export having opened it first.
        /// </summary>
        public static LiteDbConnection Connection = new LiteDbConnection();
        /// <summary>
        /// ru-RU uses a comma as the decimal separator, so dates and the "R"-formatted numbers
        /// follow ru-RU conventions. With useUserOverride true, the machine's regional overrides
        /// apply when ru-RU is also the current user culture.
        /// </summary>
        private static readonly IFormatProvider Culture = new CultureInfo("ru-RU", true);
        /// <summary>
        /// Null until GetEnergySettings runs. A key missing from appSettings makes the settings
        /// indexer return null, so the .Value access in the Element* and unit properties then
        /// throws NullReferenceException.
        /// </summary>
        public static Configuration _config;
        /// <summary>
        /// Read by the B* properties. It is null when the section exists but is not a
        /// ClientSettingsSection, because GetEnergySettings reads it with an as cast.
        /// </summary>
        public static ClientSettingsSection _configSection;

        #region Elements

        /// <summary>
        /// Each access reads through the loaded Configuration object, so the value reflects the
        /// file as it was when GetEnergySettings last ran, not later edits to it.
        /// </summary>
        public static string ElementH2
        {
            get { return _config.AppSettings.Settings["ElementH2"].Value; }
        }

        public static string ElementO2
        {
            get { return _config.AppSettings.Settings["ElementO2"].Value; }
        }

        public static string ElementN2
        {
            get { return _config.AppSettings.Settings["ElementN2"].Value; }
        }

        public static string ElementCO
        {
            get { return _config.AppSettings.Settings["ElementCO"].Value; }
        }

        public static string ElementCO2
        {
            get { return _config.AppSettings.Settings["ElementCO2"].Value; }
        }

        public static string ElementCH4
        {
            get { return _config.AppSettings.Settings["ElementCH4"].Value; }
        }

        public static string ElementC2H2
        {
            get { return _config.AppSettings.Settings["ElementC2H2"].Value; }
        }

        public static string ElementC2H4
        {
            get { return _config.AppSettings.Settings["ElementC2H4"].Value; }
        }

        public static string ElementC2H6
        {
            get { return _config.AppSettings.Settings["ElementC2H6"].Value; }
        }

        public static string ElementH2O
        {
            get { return _config.AppSettings.Settings["ElementH2O"].Value; }
        }

        public static string ElementIonol
        {
            get { return _config.AppSettings.Settings["ElementIonol"].Value; }
        }

        /// <summary>
        /// Read like the Element* settings, so a missing key throws at the .Value access.
        /// </summary>
        public static string PpmUnits
        {
            get { return _config.AppSettings.Settings["PpmUnits"].Value; }
        }

        public static string PercentVolumeUnits
        {
            get { return _config.AppSettings.Settings["PercentVolumeUnits"].Value; }
        }

        /// <summary>
        /// Settings.Get returns null for an unknown name, so a missing entry throws here. The
        /// result is the raw inner text of the value XML, neither parsed nor trimmed.
        /// </summary>
        public static string BH2
        {
            get { return _configSection.Settings.Get("BH2").Value.ValueXml.InnerText; }
        }

        public static string BO2
        {
            get { return _configSection.Settings.Get("BO2").Value.ValueXml.InnerText; }
        }

        public static string BN2
        {
            get { return _configSection.Settings.Get("BN2").Value.ValueXml.InnerText; }
        }

        public static string BCO
        {
            get { return _configSection.Settings.Get("BCO").Value.ValueXml.InnerText; }
        }

        public static string BCO2
        {
            get { return _configSection.Settings.Get("BCO2").Value.ValueXml.InnerText; }
        }

        public static string BCH4
        {
            get { return _configSection.Settings.Get("BCH4").Value.ValueXml.InnerText; }
        }

        public static string BC2H2
        {
            get { return _configSection.Settings.Get("BC2H2").Value.ValueXml.InnerText; }
        }

        public static string BC2H4
        {
            get { return _configSection.Settings.Get("BC2H4").Value.ValueXml.InnerText; }
        }

        public static string BC2H6
        {
            get { return _configSection.Settings.Get("BC2H6").Value.ValueXml.InnerText; }
        }

        /// <summary>
        /// Takes the path of the application's executable. OpenExeConfiguration loads the .config
        /// file that belongs to that executable, and both fields are replaced on every call.
        /// </summary>
        private static void GetEnergySettings(string energyConfig)
        {
            _config = ConfigurationManager.OpenExeConfiguration(energyConfig);
            // If the userSettings group is absent, the indexer yields null and the .Sections
            // access throws. The section name has to match the one in that config file exactly.
            _configSection = _config.SectionGroups["userSettings"]
            .Sections["Energy3Plugin.Properties.Settings"] as ClientSettingsSection;
        }

        #endregion

        /// <summary>
        /// The steps run in a fixed order: load config, open the database, build defaults, overlay
        /// measured gases, add sample details, then upsert. None of the three arguments is checked
        /// for null.
        /// </summary>
        public static void AnalyseExport(MiddleResult middleResult, ExportMiddleToEnergySettings settings, Chromatogram.Model.Chromatogram chromatogram)
        {
            // The diagnostics application's exe config must be loaded first, because every
            // Element* and B* property reads from _config or _configSection and would throw on
            // null.
            GetEnergySettings(Registr.GetRegistrValue("\\Welnovel\\Energetic3", "Path"));

            // Read from the same registry key as the executable path. A null value makes
            // File.Exists return false, so a missing registry entry also ends the export here.
            var databaseFile = Registr.GetRegistrValue("\\Welnovel\\Energetic3", "DataBase");
            // With no database file the export silently does nothing, and the connection is not
            // opened.
            if (!File.Exists(databaseFile))
            {
                return;
            }
            // The connection stays open after this method returns. RunEnergy closes it before
            // starting the diagnostics application.
            Connection.Open(databaseFile);

            // Every gas starts as the three-part placeholder, so a gas with no matching peak is
            // still exported in concentration+area+accuracy form. Only when EvolvedGas is set do
            // Volume, CC, DD and VOil come from the settings, formatted with "F" in the current
            // thread culture rather than Culture; otherwise fixed values are written. For example,
            // AmountGasBuble 0.5 becomes "0.50" or "0,50", depending on that culture.
            Analyse analyse = new Analyse {
                AnalyseDate = settings.AnalyseDate.ToString(Culture),
                AnalyseOperator = "-",
                ChromName = chromatogram.Name,
                SamplingDate = string.IsNullOrEmpty(settings.SamplingDate.ToString(Culture)) ? chromatogram.Sample.SamplingDate.ToString(Culture) : settings.SamplingDate.ToString(Culture),
                SamplingOperator = string.IsNullOrEmpty(settings.SamplingOperator) ? chromatogram.User : settings.SamplingOperator,
                OperatorAnalysis = string.IsNullOrEmpty(settings.OperatorAnalysis) ? chromatogram.User : settings.OperatorAnalysis,
                Buble = false,
                Volume = settings.EvolvedGas ? (settings.AmountGasBuble).ToString("F"):"0.065",
                CC = settings.EvolvedGas ? (settings.LesserSizeBuble).ToString("F"):"0.5",
                DD = settings.EvolvedGas ? (settings.BiggerSizeBuble).ToString("F") : "0.5",
                VOil = settings.EvolvedGas?(settings.AmountOil).ToString("F"):"10", 
                VGas = "10",
                DOil = "0.1",
                DGas = "0.1",
                DChrom = "0.00036",
                H2 = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"},
                CH4 = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"},
                C2H2 = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"},
                C2H4 = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"},
                C2H6 = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"},
                CO = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"},
                CO2 = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"},
                O2 = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"},
                N2 = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"},
                H2O = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"},
                Ionol = new Element {MeasuredValue = "0+0+0", LimitValue = "", Color = "Black"}
            };

            // Peaks are visited in the order CalcMidle yields them. Each gas field is overwritten
            // on every match, so when two peaks map to the same gas, the later peak wins. One peak
            // can also fill several gases if its name appears in more than one list.
            foreach (var resultPeak in middleResult.CalcMidle)
            {
                // Unnamed peaks are skipped, because Equals is called on the name and would throw
                // on null.
                if (resultPeak.Peak.Name != null)
                {
                    // Each Element* setting is a ';'-separated list of peak names that count as
                    // that gas. Matching is exact and case-sensitive.
                    foreach (string element in ElementH2.Split(';'))
                    {
                        // Split keeps empty entries, so a list such as "H2;" also holds an empty
                        // name and matches a peak whose name is the empty string.
                        if (resultPeak.Peak.Name.Equals(element))
                        {
                            // Bubble correction for dissolved gas: C = 1 + Vgas / (Voil * k), with
                            // k = 0.05 for H2. For example, AmountGasBuble 0.5 and AmountOil 10
                            // give 1 + 0.5 / 0.5 = 2, which doubles the concentration. An
                            // AmountOil of 0 makes the factor infinite, because double division
                            // does not throw.
                            double CcorrH2 = 1 + settings.AmountGasBuble / (settings.AmountOil * 0.05);
                            // With EvolvedGas off, the factor computed above is discarded and the
                            // measured concentration is used as it is. With AmountGasBuble 0, the
                            // factor is exactly 1 for every gas.
                            double corConc = settings.EvolvedGas
                                ?resultPeak.Calculation.Concentration.Value*CcorrH2
                                :resultPeak.Calculation.Concentration.Value;
                            // Any unit other than PPM is written without conversion.
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                // Converts ppm to percent by volume: 1 ppm = 1e-4 %, so 250 ppm
                                // becomes 0.025. The value stored in the database is therefore
                                // always in percent by volume.
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            // MeasuredValue has the form "concentration+area+accuracy". A NaN
                            // accuracy is written as "0", which keeps the three-part format that
                            // the placeholder "0+0+0" also follows.
                            analyse.H2 = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' + (double.IsNaN(resultPeak.Calculation.Accuracy) ? "0" : resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }

                    // The gases below repeat the H2 steps: optional bubble correction,
                    // ppm-to-percent conversion and the three-part MeasuredValue. Only the factor
                    // k and the target field differ. A larger k gives a smaller correction.
                    foreach (string element in ElementN2.Split(';'))
                    {
                        if (resultPeak.Peak.Name.Equals(element))
                        {
                            // Same bubble correction as H2, with k = 0.09 for N2.
                            double CcorrN2 = 1 + settings.AmountGasBuble / (settings.AmountOil * 0.09);
                            // With AmountGasBuble 0.5 and AmountOil 10, CcorrN2 is 1 + 0.5 / 0.9,
                            // about 1.556, so a measured 100 becomes about 155.6.
                            double corConc = settings.EvolvedGas
                                ? resultPeak.Calculation.Concentration.Value * CcorrN2
                                : resultPeak.Calculation.Concentration.Value;
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                // A converted value below 1e-4 is written by "R" in E notation.
                                // For example, 0.5 ppm becomes 5e-5 and is written as "5E-05".
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            // The whole Element is replaced, so LimitValue and Color are reset to
                            // "" and "Black" on every match.
                            analyse.N2 = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' +(double.IsNaN(resultPeak.Calculation.Accuracy)? "0": resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }
                    
                    foreach (string element in ElementO2.Split(';'))
                    {
                        if (resultPeak.Peak.Name.Equals(element))
                        {
                            // Same bubble correction, with k = 0.17 for O2.
                            double CcorrO2 = 1 + settings.AmountGasBuble / (settings.AmountOil * 0.17);
                            // Example with AmountGasBuble 0.5 and AmountOil 10: CcorrO2 = 1 + 0.5
                            // / 1.7, about 1.294.
                            double corConc = settings.EvolvedGas
                                ? resultPeak.Calculation.Concentration.Value * CcorrO2
                                : resultPeak.Calculation.Concentration.Value;
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            analyse.O2 = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' + (double.IsNaN(resultPeak.Calculation.Accuracy) ? "0" : resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }
                    
                    foreach (string element in ElementCO.Split(';'))
                    {
                        if (resultPeak.Peak.Name.Equals(element))
                        {
                            // Same bubble correction, with k = 0.12 for CO.
                            double CcorCO = 1 + settings.AmountGasBuble / (settings.AmountOil * 0.12);
                            // Same example: CcorCO = 1 + 0.5 / 1.2, about 1.417.
                            double corConc = settings.EvolvedGas
                                ? resultPeak.Calculation.Concentration.Value * CcorCO
                                : resultPeak.Calculation.Concentration.Value;
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            analyse.CO = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' + (double.IsNaN(resultPeak.Calculation.Accuracy) ? "0" : resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }

                    foreach (string element in ElementCO2.Split(';'))
                    {
                        if (resultPeak.Peak.Name.Equals(element))
                        {
                            // Same bubble correction, with k = 1.08 for CO2. Since k is above 1,
                            // the correction is smaller than the bubble-to-oil volume ratio.
                            double CcorrCO2 = 1 + settings.AmountGasBuble / (settings.AmountOil * 1.08);
                            // Same example: CcorrCO2 = 1 + 0.5 / 10.8, about 1.046.
                            double corConc = settings.EvolvedGas
                                ? resultPeak.Calculation.Concentration.Value * CcorrCO2
                                : resultPeak.Calculation.Concentration.Value;
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            analyse.CO2 = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' + (double.IsNaN(resultPeak.Calculation.Accuracy) ? "0" : resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }
                    
                    foreach (string element in ElementCH4.Split(';'))
                    {
                        if (resultPeak.Peak.Name.Equals(element))
                        {
                            // Same bubble correction, with k = 0.43 for CH4.
                            double CcorrCH4 = 1 + settings.AmountGasBuble / (settings.AmountOil * 0.43);
                            // Same example: CcorrCH4 = 1 + 0.5 / 4.3, about 1.116.
                            double corConc = settings.EvolvedGas
                                ? resultPeak.Calculation.Concentration.Value * CcorrCH4
                                : resultPeak.Calculation.Concentration.Value;
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            analyse.CH4 = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' + (double.IsNaN(resultPeak.Calculation.Accuracy) ? "0" : resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }

                    foreach (string element in ElementC2H2.Split(';'))
                    {
                        if (resultPeak.Peak.Name.Equals(element))
                        {                       
                            // Same bubble correction, with k = 1.2 for C2H2.
                            double CcorrC2H2 = 1 + settings.AmountGasBuble / (settings.AmountOil * 1.2);
                            // Same example: CcorrC2H2 = 1 + 0.5 / 12, about 1.042.
                            double corConc = settings.EvolvedGas
                                ? resultPeak.Calculation.Concentration.Value * CcorrC2H2
                                : resultPeak.Calculation.Concentration.Value;
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            analyse.C2H2 = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' + (double.IsNaN(resultPeak.Calculation.Accuracy) ? "0" : resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }
                    
                    foreach (string element in ElementC2H4.Split(';'))
                    {
                        if (resultPeak.Peak.Name.Equals(element))
                        {                         
                            // Same bubble correction, with k = 1.7 for C2H4.
                            double CcorrC2H4 = 1 + settings.AmountGasBuble / (settings.AmountOil * 1.7);
                            // Same example: CcorrC2H4 = 1 + 0.5 / 17, about 1.029.
                            double corConc = settings.EvolvedGas
                                ? resultPeak.Calculation.Concentration.Value * CcorrC2H4
                                : resultPeak.Calculation.Concentration.Value;
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            analyse.C2H4 = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' + (double.IsNaN(resultPeak.Calculation.Accuracy) ? "0" : resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }

                    foreach (string element in ElementC2H6.Split(';'))
                    {
                        if (resultPeak.Peak.Name.Equals(element))
                        {
                            // Same bubble correction, with k = 2.4 for C2H6.
                            double CcorrC2H6 = 1 + settings.AmountGasBuble / (settings.AmountOil * 2.4);
                            // Same example: CcorrC2H6 = 1 + 0.5 / 24, about 1.021, the smallest
                            // correction of all the gases.
                            double corConc = settings.EvolvedGas
                                ? resultPeak.Calculation.Concentration.Value * CcorrC2H6
                                : resultPeak.Calculation.Concentration.Value;
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            analyse.C2H6 = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' + (double.IsNaN(resultPeak.Calculation.Accuracy) ? "0" : resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }

                    foreach (string element in ElementH2O.Split(';'))
                    {
                        if (resultPeak.Peak.Name.Equals(element))
                        {
                            // Water is never bubble-corrected, even when EvolvedGas is set. Only
                            // the unit conversion applies.
                            double corConc = resultPeak.Calculation.Concentration.Value;
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            analyse.H2O = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' + (double.IsNaN(resultPeak.Calculation.Accuracy) ? "0" : resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }

                    foreach (string element in ElementIonol.Split(';'))
                    {
                        if (resultPeak.Peak.Name.Equals(element))
                        {                           
                            // Ionol is also never bubble-corrected. Only the unit conversion
                            // applies.
                            double corConc = resultPeak.Calculation.Concentration.Value;
                            ConcentrationUnit unit = settings.UnitConcentration;
                            if (unit.Equals(ConcentrationUnit.PPM))
                            {
                                corConc = corConc * Math.Pow(10, -4);
                            }
                            analyse.Ionol = new Element
                                {
                                    MeasuredValue = corConc.ToString("R", Culture) + '+' + resultPeak.Calculation.Area.ToString("R", Culture) + '+' + (double.IsNaN(resultPeak.Calculation.Accuracy) ? "0" : resultPeak.Calculation.Accuracy.ToString("R", Culture)),
                                    LimitValue = "",
                                    Color = "Black"
                                };
                        }
                    }
                }
            }
            // SamplingPlace falls back to "-" when empty, but SamplingReason and ChargeInSampling
            // fall back only when null, so an empty string is kept for them.
            analyse.SamplingPlace = string.IsNullOrEmpty(settings.SamplingPlace) ? "-" : settings.SamplingPlace;
            // An empty reason is kept as "", so CheckAvailabilitySamplingReason looks up a reason
            // with an empty name and inserts one if it is absent.
            analyse.SamplingReason = (settings.SamplingReason == null) ? "-" : settings.SamplingReason;
            // An empty charge is stored as an empty quoted literal in both the insert and the
            // update.
            analyse.ChargeInSampling = (settings.ChargeInSampling == null) ? "-" : settings.ChargeInSampling;
            // Uses the parameterless ToString, so any culture-sensitive formatting follows the
            // current thread culture rather than Culture.
            analyse.OilTemperature = (settings.OilTemperature).ToString();
            // Stored as 1 or 0 by both the insert and the update.
            analyse.FreeGas = settings.FreeGas;
            // Kept as names here. The insert and update turn them into keys through GetIdByName,
            // which gives key 1 for an unknown name.
            analyse.FactorIncrease = settings.FactorIncrease;
            analyse.FactorDecrease = settings.FactorDecrease;
            // The insert writes this as 0 and the update writes a literal '0', so an exported
            // analysis is always stored as unverified.
            analyse.IsVerified = false;

            // Upsert keyed by analysis date within the chosen transformer name. An existing record
            // for the same date is overwritten, not duplicated.
            int keyAnalyse;
            // keyAnalyse is only meaningful when AnalyseExist returns true.
            if (AnalyseExist(analyse, settings, out keyAnalyse))
            {
                UpdateAnalyseToBase(analyse, settings, keyAnalyse);
            }
            else
            {
                InsertAnalyseToBase(analyse, settings);
            }
        }

        /// <summary>
        /// Doubles single quotes so values can sit inside '...' SQL literals that are built by
        /// concatenation. Null stays null, which concatenates as an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Matches on transformer name only, not station or place, and compares the stored
        /// AnalysDate text with the date formatted with Culture, so both must use the same format.
        /// Returns true even when no key is found, leaving keyAnalyse at 0.
        /// </summary>
        private static bool AnalyseExist(Analyse analyse,ExportMiddleToEnergySettings settings, out int keyAnalyse)
        {
            keyAnalyse = 0;
            // Collects the dates over every station and place that has a transformer with this
            // name. The loop then compares them with the new date.
            string stringQuery = ("SELECT AnalysDate FROM AnalysPassportTable INNER JOIN TransformerPassportTable ON AnalysPassportTable.TransformerKey=TransformerPassportTable.TransformerKey " + "WHERE TransformerPassportTable.TransformerName='" + EscapeSql(settings.Transformer) + "'");
            var everExistAnalyses = Connection.GetStringCollection(stringQuery, "AnalysDate");
            foreach (var existAnalyse in everExistAnalyses)
            {
                // The comparison is exact text. A stored date written in any other form, even for
                // the same moment, does not match, and the export then inserts a new row instead.
                if (analyse.AnalyseDate.Equals(existAnalyse))
                {
                    // The key lookup filters by date within the same transformer name, so the
                    // other transformers' analyses on the same date are not chosen.
                    var key = new List<string>(Connection.GetStringCollection("SELECT AnalysPassportTableKey FROM AnalysPassportTable INNER JOIN TransformerPassportTable ON AnalysPassportTable.TransformerKey=TransformerPassportTable.TransformerKey WHERE AnalysDate='" + EscapeSql(analyse.AnalyseDate) + "' AND TransformerPassportTable.TransformerName='" + EscapeSql(settings.Transformer) + "';", "AnalysPassportTableKey"));
                    // If this query finds no row, keyAnalyse stays 0. If it finds several, the
                    // first one returned is used.
                    if (key.Count > 0)
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric key text, and
                        // neither this method nor AnalyseExport catches it.
                        keyAnalyse = Convert.ToInt32(key[0]);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// New keys are max(existing key) + 1 rather than database-generated. Any failure,
        /// including a transformer not found, is only written to the console, so no row is added.
        /// </summary>
        private static void InsertAnalyseToBase(Analyse analyse, ExportMiddleToEnergySettings settings)
        {
            try
            {
                // The VALUES list is built left to right, so GetIdTransformer runs before any
                // CheckAvailability call. If the transformer is missing, its exception reaches the
                // catch before any operator or reason row is added. Every value, numeric keys
                // included, is a quoted literal, and the column list and the values must stay in
                // the same order. The new key is the current maximum plus one, so 41 gives 42.
                string stringQuery =
                    ("INSERT INTO AnalysPassportTable"
                     + "(AnalysPassportTableKey, TransformerKey, SamplingDate, SamplingPlace, SamplingOperatorKey, SamplingReasonKey, ChargeInSampling, OilTemperatureInSampling, AnalysDate, AnalysOperatorKey, ChromName, H2, CH4, C2H2, C2H4, C2H6, CO, CO2, O2, N2, H2O, Ионол, Volume, CC, DD, VOil, VGas, DOil, DGas, DChrom, Buble, FreeGas, FactorIncreaseKey,FactorDecreaseKey, IsVerified, OperatorAnalysisKey)"
                     + " VALUES("
                     + "'" + (GetLastId("AnalysPassportTable", "AnalysPassportTableKey")+1).ToString() + "',"
                     + "'" + GetIdTransformer("TransformerKey", settings).ToString() + "',"
                     + "'" + EscapeSql(analyse.SamplingDate) + "',"
                     + "'" + (string.IsNullOrEmpty(analyse.SamplingPlace) ? "-" : EscapeSql(analyse.SamplingPlace)) + "',"
                     + "'" + CheckAvailabilitySamplingOperator(analyse.SamplingOperator) + "',"
                     + "'" + CheckAvailabilitySamplingReason(analyse.SamplingReason) + "',"
                     + "'" + EscapeSql(analyse.ChargeInSampling) + "'," 
                     + "'" + EscapeSql(analyse.OilTemperature) + "',"
                     + "'" + EscapeSql(analyse.AnalyseDate) + "',"
                     + "'" + 1.ToString() + "',"
                     + "'" + EscapeSql(analyse.ChromName) + "',"
                     + "'" + analyse.H2.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.CH4.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.C2H2.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.C2H4.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.C2H6.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.CO.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.CO2.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.O2.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.N2.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.H2O.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.Ionol.MeasuredValue.Replace('.', ',') + "',"
                     + "'" + analyse.Volume + "',"
                     + "'" + analyse.CC + "',"
                     + "'" + analyse.DD + "',"
                     + "'" + analyse.VOil + "',"
                     + "'" + analyse.VGas + "',"
                     + "'" + analyse.DOil + "',"
                     + "'" + analyse.DGas + "',"
                     + "'" + analyse.DChrom + "',"
                     + "'" + (analyse.Buble ? 1 : 0).ToString() + "',"
                     + "'" + (analyse.FreeGas ? 1 : 0).ToString() + "',"
                     + "'" + GetIdByName("FactorIncrease", "FactorIncrease", analyse.FactorIncrease, "FactorIncreaseKey").ToString() + "',"
                     + "'" + GetIdByName("FactorDecrease", "FactorDecrease", analyse.FactorDecrease, "FactorDecreaseKey").ToString() + "',"
                     + "'" + (analyse.IsVerified ? 1 : 0).ToString() + "',"
                     + "'" + CheckAvailabilityOperatorAnalysis(analyse.OperatorAnalysis) + "');");
                // Runs only after the whole string is built. Operator and reason rows added by the
                // CheckAvailability calls during building therefore stay in the database even if
                // this insert fails.
                Connection.NonExecuteQuery(stringQuery);
            }
            catch (Exception e)
            {
                // The exception is only printed, so AnalyseExport returns normally and its caller
                // cannot tell that no row was written.
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Rewrites every column of the existing row, including the transformer key and IsVerified,
        /// which is reset to 0. Failures are only written to the console.
        /// </summary>
        private static void UpdateAnalyseToBase(Analyse analyse, ExportMiddleToEnergySettings settings, int keyAnalyse)
        {
            try
            {
                // Every dot in a MeasuredValue becomes a comma, so "0.025+1234.5+0" is stored as
                // "0,025+1234,5+0". The Volume, CC, DD and VOil strings are written without that
                // change. The transformer, sampling operator, reason and analysis operator keys
                // are unquoted here, unlike in the insert. SamplingPlace gets no fallback here,
                // but AnalyseExport has already set "-" for an empty place.
                string stringQuery =
                    ("UPDATE AnalysPassportTable SET " +
                     "TransformerKey=" + GetIdTransformer("TransformerKey", settings) + " " +
                     ", SamplingDate='" + EscapeSql(analyse.SamplingDate) + "'" +
                     ", SamplingPlace='" + EscapeSql(analyse.SamplingPlace) + "'" +
                     ", SamplingOperatorKey=" + CheckAvailabilitySamplingOperator(analyse.SamplingOperator) + "" +
                     ", SamplingReasonKey=" + CheckAvailabilitySamplingReason(analyse.SamplingReason) + "" +
                     ", ChargeInSampling='" + EscapeSql(analyse.ChargeInSampling) + "'" +
                     ", OilTemperatureInSampling='" + EscapeSql(analyse.OilTemperature) + "'" +
                     ", AnalysDate='" + EscapeSql(analyse.AnalyseDate) + "'" +
                     ", AnalysOperatorKey=" + 1.ToString() + "" +
                     ", ChromName='" + EscapeSql(analyse.ChromName) + "'" +
                     ", H2='" + analyse.H2.MeasuredValue.Replace('.', ',') + "'" +
                     ", CH4='" + analyse.CH4.MeasuredValue.Replace('.', ',') + "'" +
                     ", C2H2='" + analyse.C2H2.MeasuredValue.Replace('.', ',') + "'" +
                     ", C2H4='" + analyse.C2H4.MeasuredValue.Replace('.', ',') + "'" +
                     ", C2H6='" + analyse.C2H6.MeasuredValue.Replace('.', ',') + "'" +
                     ", CO='" + analyse.CO.MeasuredValue.Replace('.', ',') + "'" +
                     ", CO2='" + analyse.CO2.MeasuredValue.Replace('.', ',') + "'" +
                     ", O2='" + analyse.O2.MeasuredValue.Replace('.', ',') + "'" +
                     ", N2='" + analyse.N2.MeasuredValue.Replace('.', ',') + "'" +
                     ", H2O='" + analyse.H2O.MeasuredValue.Replace('.', ',') + "'" +
                     ", Ионол='" + analyse.Ionol.MeasuredValue.Replace('.', ',') + "' " +
                     ", Volume='" + analyse.Volume + "'" +
                     ", CC='" + analyse.CC + "'" +
                     ", DD='" + analyse.DD + "'" +
                     ", VOil='" + analyse.VOil + "'" +
                     ", VGas='" + analyse.VGas + "'" +
                     ", DOil='" + analyse.DOil + "'" +
                     ", DGas='" + analyse.DGas + "'" +
                     ", DChrom='" + analyse.DChrom + "'" +
                     ", Buble='" + (analyse.Buble ? 1 : 0).ToString() + "'" +
                     ", FreeGas='" + (analyse.FreeGas ? 1 : 0).ToString() + "'" +
                     ", FactorIncreaseKey='" + GetIdByName("FactorIncrease", "FactorIncrease", analyse.FactorIncrease, "FactorIncreaseKey").ToString() + "'" +
                     ", FactorDecreaseKey='" + GetIdByName("FactorDecrease", "FactorDecrease", analyse.FactorDecrease, "FactorDecreaseKey").ToString() + "'" +
                     ", IsVerified='0'" +                     
                     ", OperatorAnalysisKey='" + CheckAvailabilityOperatorAnalysis(analyse.OperatorAnalysis) + "' " +
                     "WHERE AnalysPassportTableKey=" + keyAnalyse.ToString() + ";");
                // With keyAnalyse 0, the WHERE clause matches only a row whose key is 0. Keys
                // issued by this class start at 1, so in that case no row written by it is
                // changed.
                Connection.NonExecuteQuery(stringQuery);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Looks up the operator by name and inserts it if it is missing. When several rows match,
        /// the last key is returned. After an insert, the max key is re-read, which assumes no
        /// other writer added a row in between.
        /// </summary>
        private static string CheckAvailabilitySamplingOperator(string samplingOperator)
        {
            // A null name is escaped to null and concatenates as an empty string, so it looks up,
            // and may insert, an operator with an empty name.
            string stringQuery = ("SELECT SamplingOperatorKey FROM SamplingOperator where SamplingOperator = '" + EscapeSql(samplingOperator) +"';");
            ObservableCollection<string> samplingOperatorsCollection = new ObservableCollection<string>(Connection.GetStringCollection(stringQuery, "SamplingOperatorKey"));
            if (samplingOperatorsCollection.Count > 0)
            {
                // This branch returns the key text exactly as GetStringCollection yields it. The
                // insert branch returns an invariant-culture integer.
                return samplingOperatorsCollection.Last();
            }
            // The new key is the maximum plus one, so existing keys 1 to 7 give 8.
            string query = ("INSERT INTO SamplingOperator(SamplingOperatorKey, SamplingOperator) VALUES('" + (GetLastId("SamplingOperator", "SamplingOperatorKey")+1).ToString() +"','"+EscapeSql(samplingOperator)+"');");
            Connection.NonExecuteQuery(query);
            return GetLastId("SamplingOperator", "SamplingOperatorKey").ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Same look-up-or-insert rule as CheckAvailabilitySamplingOperator, applied to
        /// OperatorAnalysis.
        /// </summary>
        private static string CheckAvailabilityOperatorAnalysis(string operatorAnalysis)
        {
            // AnalyseExport passes chromatogram.User when OperatorAnalysis is empty in the
            // settings, so a user name can become a new operator row here.
            string stringQuery = ("SELECT OperatorAnalysisKey FROM OperatorAnalysis WHERE OperatorAnalysis = '" + EscapeSql(operatorAnalysis) +
                                  "';");
            ObservableCollection<string> operatorsAnalysisCollection = new ObservableCollection<string>(Connection.GetStringCollection(stringQuery, "OperatorAnalysisKey"));
            if (operatorsAnalysisCollection.Count > 0)
            {
                return operatorsAnalysisCollection.Last();
            }
            string query = ("INSERT INTO OperatorAnalysis(OperatorAnalysisKey, OperatorAnalysis) VALUES('" + (GetLastId("OperatorAnalysis", "OperatorAnalysisKey") + 1).ToString() + "','" + EscapeSql(operatorAnalysis) + "');");
            Connection.NonExecuteQuery(query);
            return GetLastId("OperatorAnalysis", "OperatorAnalysisKey").ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Same look-up-or-insert rule, applied to SamplingReason.
        /// </summary>
        private static string CheckAvailabilitySamplingReason(string samplingReason)
        {
            // A reason that is null here concatenates as an empty string, just like an empty
            // reason.
            string stringQuery = ("SELECT SamplingReasonKey FROM SamplingReason where SamplingReason = '" + EscapeSql(samplingReason) +
                                  "';");
            ObservableCollection<string> samplingReasonsCollection = new ObservableCollection<string>(Connection.GetStringCollection(stringQuery, "SamplingReasonKey"));
            if (samplingReasonsCollection.Count > 0)
            {
                return samplingReasonsCollection.Last();
            }
            string query = ("INSERT INTO SamplingReason(SamplingReasonKey, SamplingReason) VALUES('" + (GetLastId("SamplingReason", "SamplingReasonKey")+1).ToString()  + "','" + EscapeSql(samplingReason) + "');");
            Connection.NonExecuteQuery(query);
            return GetLastId("SamplingReason", "SamplingReasonKey").ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Highest key in the table, or 0 for an empty table, because the appended 0 keeps Max from
        /// throwing on an empty sequence. The next free key is therefore at least 1.
        /// </summary>
        private static int GetLastId(string table, string idName)
        {            
            // Reads every row of the table and takes the idName column from it. The cost grows
            // with the size of the table.
            string query = ("SELECT * FROM " + table);
            // Keys 3, 7 and 5, plus the appended 0, give 7.
            return Connection.GetIdCollection(query, idName).Concat(new []{0}).Max();
        }

        /// <summary>
        /// Returns the first matching key. When there is no match, or the query fails, it falls
        /// back to key 1.
        /// </summary>
        private static int GetIdByName(string tableName, string recordName, string value, string idName)
        {
            new ObservableCollection<int>();
            try
            {
                // Only value is escaped. tableName, recordName and idName go into the query as
                // given.
                string query = ("SELECT * FROM " + tableName + " WHERE " + recordName + "=" + "'" + EscapeSql(value) + "'");
                // When several rows match, the first key that GetIdCollection returns is used.
                return Connection.GetIdCollection(query, idName)[0];
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// A transformer is identified by station, place and name together. When there is no match,
        /// indexing the empty collection throws, and the exception propagates to the caller.
        /// </summary>
        private static int GetIdTransformer(string idName, ExportMiddleToEnergySettings settings)
        {
            // Starts empty, so a failed query leaves an empty collection, and the return below
            // throws just as it does on no match.
            var transformerCollection = new ObservableCollection<int>();
            try
            {
                // Joins the passport table to station and place, so a key is chosen only when all
                // three names agree. The same transformer name under two stations yields two keys,
                // and Station decides which one is chosen.
                string query = ("SELECT TransformerPassportTable.TransformerKey FROM TransformerPlace INNER JOIN (TransformerStation INNER JOIN TransformerPassportTable ON TransformerStation.TransformerStationKey=TransformerPassportTable.TransformerStationKey) ON TransformerPlace.TransformerPlaceKey=TransformerPassportTable.TransformerPlaceKey WHERE TransformerStation.TransformerStation='" + EscapeSql(settings.Station) + "' AND TransformerPlace.TransformerPlace='" + EscapeSql(settings.Place) + "' AND TransformerPassportTable.TransformerName='" + EscapeSql(settings.Transformer) + "';");
                transformerCollection = Connection.GetIdCollection(query, idName);
            }
            catch (Exception)
            {   }
            // Called by the insert, the update and RunEnergy. Only the insert and the update catch
            // the exception that this line can raise.
            return transformerCollection[0];
        }

        /// <summary>
        /// Only one instance of the diagnostics application is kept: every running Energy3Plugin
        /// process is found by name, the last one found is killed, and then the application is
        /// restarted with the transformer key as its only argument.
        /// </summary>
        public static void RunEnergy(ExportMiddleToEnergySettings settings)
        {
            ProcessStartInfo processInfo = new ProcessStartInfo();
            bool startProcess = false;
            Process energyPlugin = new Process();
            // Returns every local process with that name. The loop sets startProcess when at least
            // one is found and leaves energyPlugin at the last one.
            foreach (Process process in Process.GetProcessesByName("Energy3Plugin"))
            {
                startProcess = true;
                energyPlugin = process;
            }
            if (startProcess)
            {
                // The kill comes before the transformer lookup below. If that lookup throws, the
                // application stays stopped, is not restarted, and the connection stays open.
                energyPlugin.Kill();
                energyPlugin.Dispose();
            }

            // This registry path has no leading backslash, unlike the ones in AnalyseExport.
            processInfo.FileName = Registr.GetRegistrValue("Welnovel\\Energetic3", "Path");
            // With UseShellExecute false, FileName is started directly, so the registry value has
            // to be the executable's own path.
            processInfo.UseShellExecute = false;
            // The transformer lookup must run before Close, because it queries through the
            // still-open connection.
            int transformerKey = GetIdTransformer("TransformerKey", settings);
            // Formatted with the invariant culture, so key 12 is passed as "12".
            processInfo.Arguments = (transformerKey.ToString(CultureInfo.InvariantCulture));
            // The database is released before the diagnostics application starts, so that the
            // application can open the same SQLite file.
            if (Connection.GetState() == ConnectionState.Open)
            {
                Connection.Close();
            }
            // The returned Process is not kept or waited on, so RunEnergy returns as soon as the
            // launch call does.
            Process.Start(processInfo);
        }
    }
}

/*
 * Corrects gas concentrations for gas that has left the oil as a bubble. Run opens an application
 * configuration file, walks every integrable channel of the package chromatogram, and compares
 * each named peak against semicolon-separated name lists for nine gases read from that
 * configuration. A matching peak has its concentration multiplied in place by 1 + bubble volume /
 * (oil volume × a per-gas coefficient). The Element properties read through the shared _config
 * that Run assigns, so they depend on Run having opened it first.
 */
using System;
using System.Configuration;
using Welnovel.Chromatogram.Energy.Process.Helpers;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.GasAccounting.Process
{
    /// <summary>
    /// Учёт выделившегося газа
    /// </summary>
    static class GasAccounting
    {
        /// <summary>
        /// Shared by every property below and assigned anew on each Run call, so concurrent runs
        /// share whichever configuration was opened last.
        /// </summary>
        private static Configuration _config;

        /// <summary>
        /// Each Element property returns the raw setting text, which Run splits on ';' so that one
        /// gas can be matched by several peak names.
        /// </summary>
        private static String ElementH2
        {
            get { return _config.AppSettings.Settings["ElementH2"].Value; }
        }

        public static String ElementO2
        {
            get { return _config.AppSettings.Settings["ElementO2"].Value; }
        }

        public static String ElementN2
        {
            get { return _config.AppSettings.Settings["ElementN2"].Value; }
        }

        public static String ElementCO
        {
            get { return _config.AppSettings.Settings["ElementCO"].Value; }
        }

        public static String ElementCO2
        {
            get { return _config.AppSettings.Settings["ElementCO2"].Value; }
        }

        public static String ElementCH4
        {
            get { return _config.AppSettings.Settings["ElementCH4"].Value; }
        }

        public static String ElementC2H2
        {
            get { return _config.AppSettings.Settings["ElementC2H2"].Value; }
        }

        public static String ElementC2H4
        {
            get { return _config.AppSettings.Settings["ElementC2H4"].Value; }
        }

        public static String ElementC2H6
        {
            get { return _config.AppSettings.Settings["ElementC2H6"].Value; }
        }

        public static String ElementH2O
        {
            get { return _config.AppSettings.Settings["ElementH2O"].Value; }
        }

        public static String ElementIonol
        {
            get { return _config.AppSettings.Settings["ElementIonol"].Value; }
        }

        /// <summary>
        /// Unit labels, read from the same settings section as the gas names.
        /// </summary>
        public static String PpmUnits
        {
            get { return _config.AppSettings.Settings["PpmUnits"].Value; }
        }

        public static String PercentVolumeUnits
        {
            get { return _config.AppSettings.Settings["PercentVolumeUnits"].Value; }
        }

        internal static void Run(PluginData data, GasAccountingSettings settings, ILog log, Action checkCancel)
        {
            // The configuration path comes from Registr.GetRegistrValue, and the file is opened
            // again on every call.
            _config = ConfigurationManager.OpenExeConfiguration(Registr.GetRegistrValue(@"\Welnovel\Energetic3", "Path"));
            foreach (Channel channel in data.Package.Chromatogram.Channels)
            {
                // Only integrable channels are corrected; peaks on other channels keep their
                // concentration.
                if (channel.IsIntegrable)
                {
                    foreach (Peak peak in channel.Peaks)
                    {
                        // Unnamed peaks are skipped, which also keeps Equals below from being
                        // called on null.
                        if (peak.Name!=null)
                        {
                            // Every list is checked for every peak, and each matching entry
                            // multiplies again: a name listed twice, or in two gas lists, is
                            // scaled twice. Matching is exact, case-sensitive string equality.
                            foreach (string gas in ElementH2.Split(';'))
                            {
                                if (peak.Name.Equals(gas))
                                {
                                    // Example with the default settings, bubble 0.065 and oil 10:
                                    // kv = 1 + 0.065 / (10 × 0.05) = 1.13, so a concentration of
                                    // 100 becomes 113. A larger coefficient gives a larger divisor
                                    // and a smaller correction; with AmountOil 0 the double
                                    // division yields an infinite factor.
                                    var kv = 1 + settings.AmountGasBuble/(settings.AmountOil*0.05);
                                    // Scaling is done in place on the peak's calculation, so
                                    // running the process twice on the same data applies the
                                    // factor twice.
                                    peak.Calculation.Concentration.Value = kv*peak.Calculation.Concentration.Value;
                                }
                            }
                            foreach (string gas in ElementN2.Split(';'))
                            {
                                if (peak.Name.Equals(gas))
                                {
                                    // Same formula as for hydrogen; only the coefficient differs
                                    // for each gas.
                                    var kv = 1 + settings.AmountGasBuble / (settings.AmountOil * 0.09);
                                    peak.Calculation.Concentration.Value = kv * peak.Calculation.Concentration.Value;
                                }
                            }
                            foreach (string gas in ElementO2.Split(';'))
                            {
                                if (peak.Name.Equals(gas))
                                {
                                    var kv = 1 + settings.AmountGasBuble / (settings.AmountOil * 0.17);
                                    peak.Calculation.Concentration.Value = kv * peak.Calculation.Concentration.Value;
                                }
                            }
                            foreach (string gas in ElementCO.Split(';'))
                            {
                                if (peak.Name.Equals(gas))
                                {
                                    var kv = 1 + settings.AmountGasBuble / (settings.AmountOil * 0.12);
                                    peak.Calculation.Concentration.Value = kv * peak.Calculation.Concentration.Value;
                                }
                            }
                            foreach (string gas in ElementCO2.Split(';'))
                            {
                                if (peak.Name.Equals(gas))
                                {
                                    // A coefficient above 1 keeps the factor close to 1: with the
                                    // defaults kv = 1 + 0.065 / 10.8 ≈ 1.006, about a 0.6 percent
                                    // correction.
                                    var kv = 1 + settings.AmountGasBuble / (settings.AmountOil * 1.08);
                                    peak.Calculation.Concentration.Value = kv * peak.Calculation.Concentration.Value;
                                }
                            }
                            foreach (string gas in ElementCH4.Split(';'))
                            {
                                if (peak.Name.Equals(gas))
                                {
                                    var kv = 1 + settings.AmountGasBuble / (settings.AmountOil * 0.43);
                                    peak.Calculation.Concentration.Value = kv * peak.Calculation.Concentration.Value;
                                }
                            }
                            foreach (string gas in ElementC2H2.Split(';'))
                            {
                                if (peak.Name.Equals(gas))
                                {
                                    var kv = 1 + settings.AmountGasBuble / (settings.AmountOil * 1.2);
                                    peak.Calculation.Concentration.Value = kv * peak.Calculation.Concentration.Value;
                                }
                            }
                            foreach (string gas in ElementC2H4.Split(';'))
                            {
                                if (peak.Name.Equals(gas))
                                {
                                    var kv = 1 + settings.AmountGasBuble / (settings.AmountOil * 1.7);
                                    peak.Calculation.Concentration.Value = kv * peak.Calculation.Concentration.Value;
                                }
                            }
                            foreach (string gas in ElementC2H6.Split(';'))
                            {
                                if (peak.Name.Equals(gas))
                                {
                                    // Largest coefficient of the set, so the smallest correction:
                                    // 1 + 0.065 / 24 ≈ 1.0027 with the defaults.
                                    var kv = 1 + settings.AmountGasBuble / (settings.AmountOil * 2.4);
                                    peak.Calculation.Concentration.Value = kv * peak.Calculation.Concentration.Value;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

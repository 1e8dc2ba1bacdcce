using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using Welnovel.Chromatogram.Energy.Process.Helpers;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Energy.Process
{
    /// <summary>
    /// Writes the dissolved-gas analysis of a chromatogram into the transformer database of the
    /// diagnostics program (Energetic3): its exe configuration names the peaks of each gas, the registry
    /// gives that configuration and the database file. An analysis of the same transformer and date is
    /// updated, else a new one is added (as Analytic 3.1's export to the same database, Welnovel.Analytic31.ExportMiddleToEnergy, does).
    /// </summary>
    internal static class Energy
    {
        /// <summary>
        /// Both registry values, Path and DataBase, are read under this key.
        /// </summary>
        private const string Key = @"\Welnovel\Energetic3";
        /// <summary>
        /// Values written with this culture use a decimal comma: 0.05 becomes "0,05".
        /// </summary>
        private static readonly IFormatProvider Culture = new CultureInfo("ru-RU", true);

        /// <summary>Each gas: the setting that lists its peak names (';'), its column, its solubility factor k of the bubble correction 1 + Vgas / (Voil·k).</summary>
        private static readonly Tuple<string, string, double>[] Gases =
        {
            Tuple.Create("ElementH2", "H2", 0.05),
            Tuple.Create("ElementCH4", "CH4", 0.43),
            Tuple.Create("ElementC2H2", "C2H2", 1.2),
            Tuple.Create("ElementC2H4", "C2H4", 1.7),
            Tuple.Create("ElementC2H6", "C2H6", 2.4),
            Tuple.Create("ElementCO", "CO", 0.12),
            Tuple.Create("ElementCO2", "CO2", 1.08),
            Tuple.Create("ElementO2", "O2", 0.17),
            Tuple.Create("ElementN2", "N2", 0.09),
            Tuple.Create("ElementH2O", "H2O", 0.0),
            Tuple.Create("ElementIonol", "Ионол", 0.0),
        };

        internal static void Run(PluginData data, EnergySettings settings, ILog log, Action checkCancel)
        {
            var config = ConfigurationManager.OpenExeConfiguration(Registr.GetRegistrValue(Key, "Path"));
            var databaseFile = Registr.GetRegistrValue(Key, "DataBase");
            if (!File.Exists(databaseFile))
            {
                log.Error(Properties.Resources.EnergyProcess_DatabaseNotFound, null);
                return;
            }

            var chromatogram = data.Package.Chromatogram;
            // Each value is "concentration+area+accuracy" in % vol., "0+0+0" for a gas with no peak.
            var measured = Gases.ToDictionary(gas => gas.Item2, gas => "0+0+0");
            foreach (var peak in chromatogram.Channels.Where(channel => channel.IsIntegrable).SelectMany(channel => channel.Peaks).Where(peak => peak.Name != null))
            {
                // Every Element setting must exist in the configuration. A peak listed under two
                // gases fills both. A later peak of the same gas overwrites an earlier one.
                foreach (var gas in Gases.Where(gas => config.AppSettings.Settings[gas.Item1].Value.Split(';').Contains(peak.Name)))
                {
                    var concentration = peak.Calculation.Concentration.Value;
                    // Gases with a factor of 0 (H2O, Ionol) are never corrected.
                    if (settings.EvolvedGas && gas.Item3 > 0)
                        concentration *= 1 + settings.AmountGasBuble / (settings.AmountOil * gas.Item3);
                    if (settings.UnitConcentration == ConcentrationUnit.PPM)
                        concentration *= Math.Pow(10, -4);
                    // A NaN accuracy is written as "0". The "R" format keeps the full double
                    // precision.
                    measured[gas.Item2] = concentration.ToString("R", Culture) + '+' + peak.Calculation.Area.ToString("R", Culture) + '+' +
                                          (double.IsNaN(peak.Calculation.Accuracy) ? "0" : peak.Calculation.Accuracy.ToString("R", Culture));
                }
            }
            // This is the last cancellation point. Once the database is opened, the write runs to
            // the end.
            checkCancel();

            var connection = new GetDataBase();
            if (!connection.Open(databaseFile))
            {
                log.Error(Properties.Resources.EnergyProcess_DatabaseNotFound, null);
                return;
            }
            // The finally block closes the connection on every path, including the early return
            // when no transformer is found.
            try
            {
                var transformerKey = connection.GetValue(
                    "SELECT TransformerPassportTable.TransformerKey FROM TransformerPlace INNER JOIN (TransformerStation INNER JOIN TransformerPassportTable ON TransformerStation.TransformerStationKey=TransformerPassportTable.TransformerStationKey) ON TransformerPlace.TransformerPlaceKey=TransformerPassportTable.TransformerPlaceKey WHERE TransformerStation.TransformerStation=@station AND TransformerPlace.TransformerPlace=@place AND TransformerPassportTable.TransformerName=@transformer;",
                    new Dictionary<string, object> { { "@station", settings.Station }, { "@place", settings.Place }, { "@transformer", settings.Transformer } });
                // The transformer must match the station, place and name together.
                if (transformerKey == null)
                {
                    log.Error(Properties.Resources.Energy_Run_NoSelectedEquipment, null);
                    return;
                }

                // The same date string is both written and used to find an existing analysis. A
                // transformer and date pair therefore maps to one row that gets updated.
                var analyseDate = settings.AnalyseDate.ToString(Culture);
                // Without evolved gas, fixed values are written in place of the bubble settings.
                // Empty operator names fall back to the chromatogram's user.
                var values = new Dictionary<string, object>
                {
                    { "@TransformerKey", transformerKey },
                    { "@SamplingDate", settings.SamplingDate.ToString(Culture) },
                    { "@SamplingPlace", string.IsNullOrEmpty(settings.SamplingPlace) ? "-" : settings.SamplingPlace },
                    { "@SamplingOperatorKey", KeyOf(connection, "SamplingOperator", string.IsNullOrEmpty(settings.SamplingOperator) ? chromatogram.User : settings.SamplingOperator) },
                    { "@SamplingReasonKey", KeyOf(connection, "SamplingReason", settings.SamplingReason ?? "-") },
                    { "@ChargeInSampling", settings.ChargeInSampling ?? "-" },
                    { "@OilTemperatureInSampling", settings.OilTemperature.ToString() },
                    { "@AnalysDate", analyseDate },
                    { "@AnalysOperatorKey", 1 },
                    { "@ChromName", chromatogram.Name },
                    { "@Volume", settings.EvolvedGas ? settings.AmountGasBuble.ToString("F") : "0.065" },
                    { "@CC", settings.EvolvedGas ? settings.LesserSizeBuble.ToString("F") : "0.5" },
                    { "@DD", settings.EvolvedGas ? settings.BiggerSizeBuble.ToString("F") : "0.5" },
                    { "@VOil", settings.EvolvedGas ? settings.AmountOil.ToString("F") : "10" },
                    { "@VGas", "10" },
                    { "@DOil", "0.1" },
                    { "@DGas", "0.1" },
                    { "@DChrom", "0.00036" },
                    { "@Buble", 0 },
                    { "@FreeGas", settings.FreeGas ? 1 : 0 },
                    { "@FactorIncreaseKey", connection.GetValue("SELECT FactorIncreaseKey FROM FactorIncrease WHERE FactorIncrease=@name;", new Dictionary<string, object> { { "@name", settings.FactorIncrease } }) ?? 1 },
                    { "@FactorDecreaseKey", connection.GetValue("SELECT FactorDecreaseKey FROM FactorDecrease WHERE FactorDecrease=@name;", new Dictionary<string, object> { { "@name", settings.FactorDecrease } }) ?? 1 },
                    { "@IsVerified", 0 },
                    { "@OperatorAnalysisKey", KeyOf(connection, "OperatorAnalysis", string.IsNullOrEmpty(settings.OperatorAnalysis) ? chromatogram.User : settings.OperatorAnalysis) },
                };
                for (var i = 0; i < Gases.Length; i++)
                    values.Add("@Gas" + i, measured[Gases[i].Item2]);

                // "@SamplingDate" becomes "SamplingDate", and "@Gas3" becomes "C2H4". The columns
                // are built before the key parameter is added, so Zip and Take(columns.Length)
                // leave that parameter out of the column list.
                var columns = values.Keys.Select(name => name.StartsWith("@Gas") ? Gases[int.Parse(name.Substring(4))].Item2 : name.Substring(1)).ToArray();
                var analyseKey = connection.GetValue(
                    "SELECT AnalysPassportTableKey FROM AnalysPassportTable WHERE TransformerKey=@TransformerKey AND AnalysDate=@AnalysDate;",
                    new Dictionary<string, object> { { "@TransformerKey", transformerKey }, { "@AnalysDate", analyseDate } });
                if (analyseKey != null)
                {
                    values.Add("@AnalysPassportTableKey", analyseKey);
                    connection.NonExecuteQuery("UPDATE AnalysPassportTable SET " + string.Join(", ", columns.Zip(values.Keys, (column, name) => column + "=" + name)) +
                                               " WHERE AnalysPassportTableKey=@AnalysPassportTableKey;", values);
                }
                else
                {
                    values.Add("@AnalysPassportTableKey", NextKey(connection, "AnalysPassportTable"));
                    connection.NonExecuteQuery("INSERT INTO AnalysPassportTable(AnalysPassportTableKey, " + string.Join(", ", columns) + ") VALUES(@AnalysPassportTableKey, " +
                                               string.Join(", ", values.Keys.Take(columns.Length)) + ");", values);
                }
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// A null result gives key 1. The table name goes into the SQL text, so only the fixed
        /// names in this class are passed.
        /// </summary>
        private static long NextKey(GetDataBase connection, string table)
        {
            return Convert.ToInt64(connection.GetValue("SELECT MAX(" + table + "Key) FROM " + table + ";", new Dictionary<string, object>()) ?? 0L) + 1;
        }

        /// <summary>The key of a name in one of the lookup tables (SamplingOperator, SamplingReason, OperatorAnalysis), added when it is not there.</summary>
        private static object KeyOf(GetDataBase connection, string table, string name)
        {
            var parameters = new Dictionary<string, object> { { "@name", name } };
            var key = connection.GetValue("SELECT " + table + "Key FROM " + table + " WHERE " + table + "=@name;", parameters);
            if (key != null)
                return key;
            // An unknown name is inserted under the next key, and that new key is returned.
            parameters.Add("@key", NextKey(connection, table));
            connection.NonExecuteQuery("INSERT INTO " + table + "(" + table + "Key, " + table + ") VALUES(@key, @name);", parameters);
            return parameters["@key"];
        }
    }
}

using System;
using System.IO;
using System.Threading;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;

namespace Welnovel.Analytic31.Extensions.Tests
{
    /// <summary>
    /// The energy program as its setup leaves it: the registry names its exe (the stand-in from
    /// bin/Energy3Plugin, with its .config) and its SQLite database, here with one transformer.
    /// Dispose removes the registry key and the folder.
    /// </summary>
    internal sealed class Energetic : IDisposable
    {
        private static readonly string Key = (Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\") + @"Welnovel\Energetic3";
        // One folder for the test process: Mono keeps the key that the export opens by its own name
        // ("\\Welnovel\\Energetic3", left open) with the values of the first Energetic.
        private static readonly string Run = Guid.NewGuid().ToString("N");
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "a31ext-energy-" + Run);
        public readonly string DataBase;

        public Energetic()
        {
            Directory.CreateDirectory(Folder);
            foreach (var file in new[] { "Energy3Plugin.exe", "Energy3Plugin.exe.config" })
            {
                File.Copy(Path.Combine(Program.Bin, "Energy3Plugin", file), Path.Combine(Folder, file));
            }
            DataBase = Path.Combine(Folder, "Energetic.db");
            Execute("CREATE TABLE TransformerStation(TransformerStationKey INTEGER, TransformerStation TEXT);" +
                    "CREATE TABLE TransformerPlace(TransformerPlaceKey INTEGER, TransformerPlace TEXT);" +
                    "CREATE TABLE TransformerPassportTable(TransformerKey INTEGER, TransformerStationKey INTEGER, TransformerPlaceKey INTEGER, TransformerName TEXT);" +
                    "CREATE TABLE SamplingOperator(SamplingOperatorKey INTEGER, SamplingOperator TEXT);" +
                    "CREATE TABLE SamplingReason(SamplingReasonKey INTEGER, SamplingReason TEXT);" +
                    "CREATE TABLE OperatorAnalysis(OperatorAnalysisKey INTEGER, OperatorAnalysis TEXT);" +
                    "CREATE TABLE FactorIncrease(FactorIncreaseKey INTEGER, FactorIncrease TEXT);" +
                    "CREATE TABLE FactorDecrease(FactorDecreaseKey INTEGER, FactorDecrease TEXT);" +
                    "CREATE TABLE AnalysPassportTable(AnalysPassportTableKey INTEGER, TransformerKey INTEGER, SamplingDate TEXT, SamplingPlace TEXT, SamplingOperatorKey INTEGER, SamplingReasonKey INTEGER, ChargeInSampling TEXT, OilTemperatureInSampling TEXT, AnalysDate TEXT, AnalysOperatorKey INTEGER, ChromName TEXT, H2 TEXT, CH4 TEXT, C2H2 TEXT, C2H4 TEXT, C2H6 TEXT, CO TEXT, CO2 TEXT, O2 TEXT, N2 TEXT, H2O TEXT, Ионол TEXT, Volume TEXT, CC TEXT, DD TEXT, VOil TEXT, VGas TEXT, DOil TEXT, DGas TEXT, DChrom TEXT, Buble INTEGER, FreeGas INTEGER, FactorIncreaseKey INTEGER, FactorDecreaseKey INTEGER, IsVerified INTEGER, OperatorAnalysisKey INTEGER);" +
                    "INSERT INTO TransformerStation VALUES(1, 'ПС Северная');" +
                    "INSERT INTO TransformerPlace VALUES(1, 'Т-1');" +
                    "INSERT INTO TransformerPassportTable VALUES(7, 1, 1, 'ТДН-16000');");
            using (var key = Registry.LocalMachine.CreateSubKey(Key))
            {
                key.SetValue("Path", Path.Combine(Folder, "Energy3Plugin.exe"));
                key.SetValue("DataBase", DataBase);
            }
        }

        public object Execute(string sql)
        {
            using (var connection = new SqliteConnection("Data Source=" + DataBase))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// What the started program wrote into its log (it writes one line per start).
        /// </summary>
        public string WaitForProgram()
        {
            var log = Path.Combine(Folder, "Energy3Plugin.log");
            for (var i = 0; i < 100 && !File.Exists(log); i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(200);
            return File.ReadAllText(log).Trim();
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            SqliteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }
}

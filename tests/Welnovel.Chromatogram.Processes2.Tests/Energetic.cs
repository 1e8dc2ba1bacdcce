using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;

namespace Welnovel.Chromatogram.Processes.Tests
{
    /// <summary>
    /// The transformer diagnostics program (Energetic3) as its setup leaves it: the registry names its
    /// exe (whose .config lists the peak names of each gas) and its SQLite database, here with one
    /// transformer. Dispose removes the registry key and the files.
    /// </summary>
    internal sealed class Energetic : IDisposable
    {
        /// <summary>
        /// On a 64-bit Windows, 32-bit programs see HKLM\SOFTWARE through Wow6432Node, so the key
        /// is written there.
        /// </summary>
        private static readonly string Key = (Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\") + @"Welnovel\Energetic3";
        /// <summary>
        /// Owns the created files. It is disposed last, after the registry key and the connection
        /// pools are released.
        /// </summary>
        private readonly Files _files = new Files();
        public readonly string DataBase;

        public Energetic()
        {
            var exe = _files.Path("Energetic3.exe");
            File.WriteAllBytes(exe, new byte[0]);
            // The configuration file sits next to the exe under its name plus ".config". The H2
            // entry holds two names separated by ';'.
            File.WriteAllText(exe + ".config",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"ElementH2\" value=\"H2;Водород\"/><add key=\"ElementO2\" value=\"O2\"/><add key=\"ElementN2\" value=\"N2\"/>" +
                "<add key=\"ElementCO\" value=\"CO\"/><add key=\"ElementCO2\" value=\"CO2\"/><add key=\"ElementCH4\" value=\"CH4\"/>" +
                "<add key=\"ElementC2H2\" value=\"C2H2\"/><add key=\"ElementC2H4\" value=\"C2H4\"/><add key=\"ElementC2H6\" value=\"C2H6\"/>" +
                "<add key=\"ElementH2O\" value=\"H2O\"/><add key=\"ElementIonol\" value=\"Ионол\"/>" +
                "<add key=\"PpmUnits\" value=\"ppm\"/><add key=\"PercentVolumeUnits\" value=\"% об.\"/></appSettings></configuration>");
            DataBase = _files.Path("Energetic.db");
            // One station and one place, both with key 1, and transformer 7 that refers to both.
            // The analyses table starts empty.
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
            // HKLM can only be written with administrator rights. CreateSubKey opens the key if it
            // already exists.
            using (var key = Registry.LocalMachine.CreateSubKey(Key))
            {
                key.SetValue("Path", exe);
                key.SetValue("DataBase", DataBase);
            }
        }

        /// <summary>
        /// Opens a new connection for each call. Returns the first column of the first row, or null
        /// when the statement yields no rows.
        /// </summary>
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

        public void Dispose()
        {
            // With false, a missing key throws no exception.
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            // Pooled connections keep the database file open. Deleting the files would fail if the
            // pools were not cleared first.
            SqliteConnection.ClearAllPools();
            _files.Dispose();
        }
    }
}

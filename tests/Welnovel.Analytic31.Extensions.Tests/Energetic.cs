using System;
using System.IO;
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
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "a31ext-energy-" + Guid.NewGuid().ToString("N"));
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

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            SqliteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }
}

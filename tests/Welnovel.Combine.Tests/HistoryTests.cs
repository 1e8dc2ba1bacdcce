using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Analytic31.Combine.Calculations;
using Welnovel.Chromatogram.Model;
using Xunit;

namespace Welnovel.Combine.Tests
{
    /// <summary>The natural-gas history export against the local Firebird 3 server (.ci/run starts it; SYSDBA/masterkey as coded).</summary>
    public class HistoryTests : DBReportBuilderBase
    {
        /// <summary>
        /// WaitForExit makes sure the mode is set before the server touches the path.
        /// </summary>
        private static void Chmod(string mode, string path)
        {
            // The server runs as its own user and must reach the files the test prepares.
            System.Diagnostics.Process.Start("chmod", mode + " \"" + path + "\"").WaitForExit();
        }

        [Fact]
        public void NaturalGasHistoryIsWrittenToTheFirebirdDatabase()
        {
            var temp = Path.Combine(Path.GetTempPath(), "combine-history-" + Guid.NewGuid().ToString("N"));
            // The fixed file the export writes to and this test then reads back.
            var history = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel\\NaturalGas 2.0\\HISTORY.GDB");
            Directory.CreateDirectory(temp);
            Chmod("777", temp);
            try
            {
                // A new history database gets its tables from the packed script of the resources.
                var csb = new FbConnectionStringBuilder { DataSource = "localhost", Database = Path.Combine(temp, "HISTORY.GDB"), UserID = "SYSDBA", Password = "masterkey", Dialect = 1, Charset = "WIN1251" };
                Assert.Equal("", EnsureDBExists(csb));
                // Releases the pooled connection to the new file before it is copied.
                FbConnection.ClearAllPools();
                File.Copy(csb.Database, history, true);
                // The server must be able to write to the copy the export uses.
                Chmod("666", history);

                var data = new CombineData(new ChromatogramPackage(), "Gas");
                var result = new Gost31371Result { ChromatogramId = "calibration-1", CalibrationMixture = "GSO 10532" };
                result.Chromatograms.Add(new Gost31371ChromatogramForNatGasHistory { ChromatogramId = "calibration-1", Project = "Gas", InjectionDate = new DateTime(2026, 1, 2), Number1 = 1, Sample = "Gas", SamplingPlace = "Well 7", Warnings = new StringBuilder(), RefData = "" });
                // KAvg is the mean of the K values, 1.02, and is read back below.
                result.Components.Add(new Gost31371ComponentForNatGasHistory { Name = "CH4", K = { 1.01, 1.02, 1.03 }, KAvg = 1.02, Divergence = 0.5, MaxDivergence = 1 });
                data.AddResult("Gost31371_7_2020", result);

                Export2NatGasHistory.Save(data);

                // A failed export would add its own section, so an empty list means the write went
                // through.
                Assert.Empty(data.ReportSections);
                csb.Database = history;
                using (var connection = new FbConnection(csb.ConnectionString))
                {
                    connection.Open();
                    using (var command = new FbCommand("SELECT ComponentName, KAvg FROM TBL_Calibrations WHERE InjectionID = @id", connection))
                    {
                        command.Parameters.Add("@id", "calibration-1");
                        using (var reader = command.ExecuteReader())
                        {
                            Assert.True(reader.Read());
                            Assert.Equal("CH4", reader.GetString(0).Trim());
                            Assert.Equal(1.02, reader.GetDouble(1), 6);
                        }
                    }
                    // DATABASE_ID is filled in when the database is created.
                    using (var command = new FbCommand("SELECT Val FROM TBL_Props WHERE ID = 'DATABASE_ID'", connection))
                        Assert.NotNull(command.ExecuteScalar());
                }
            }
            finally
            {
                // Pools are cleared first so no open connection keeps the files in use while they
                // are deleted.
                FbConnection.ClearAllPools();
                if (File.Exists(history)) File.Delete(history);
                Directory.Delete(temp, true);
            }
        }
    }
}

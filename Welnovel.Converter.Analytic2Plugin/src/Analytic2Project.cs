/*
 * Loads the chromatogram list of one Analytic 2.x Firebird project and keeps it current. FirstInit
 * reads every TBL_Injections row by date, reporting load percent, and starts a background thread
 * that polls every five seconds for newer rows. Both paths build chromatograms through
 * CreateChromatogram with the shared _provider. Each GetReader made with this as owner is paired
 * with ReleaseBundle in a finally. Close stops and joins the poller before disposing the provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using FirebirdSql.Data.FirebirdClient;
using Welnovel.Converter.Analytic2Plugin.DataClasses;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.CommonTypes.Helpers;
using Welnovel.Converter.Logger;
using System.IO;

namespace Welnovel.Converter.Analytic2Plugin
{
    internal sealed class Analytic2Project : ProjectBase
    {
        /// <summary>
        /// Opened in FirstInit and shared by the loader, the polling thread and DeleteChromatogram;
        /// disposed only in Close.
        /// </summary>
        private IbProvider _provider;
        private Thread _updateThread;

        public Analytic2Project(string path) : base(path)
        {
            Path = path;
        }
        #region Overrides of ProjectBase

        private const string ChromatogramsQuery =
            "SELECT Name, Id, DateTime, Number, AnalysisNumber, Analyst, Sample, CalGroup, IsCalibration, IsMethod" +
            " FROM TBL_Injections";

        public override int ProjectTypeId => 2;
        public override string ProjectId { get; set; }


        protected override void FirstInit(object sender, ref bool isCancelled)
        {
            try
            {
                try
                {
                    double total;
                    using (var countProvider = new IbProvider(Path))
                    {
                        total = Convert.ToDouble(countProvider.GetTable("SELECT COUNT(*) FROM TBL_Injections")?.Rows[0][0]);
                    }
                    _provider = new IbProvider(Path);
                    using (
                        var reader = _provider.GetReader($"{ChromatogramsQuery} Order By DateTime", this))
                    {
                        double progress = 0;
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                // Returning here still runs the finally, but the polling thread is
                                // then never started.
                                if (isCancelled) return;
                                var chromatogram = CreateChromatogram(reader);
                                Chromatograms.Add(chromatogram);
                                // Rows read so far against the row count taken before loading.
                                progress++;
                                // Math.Max keeps the result at most 100 when more rows arrive than
                                // were counted; e.g. 50 of 200 gives 25, and with a count of 0 the
                                // first row gives 100.
                                LoadPercents = progress/Math.Max(total, progress)*100;
                            }
                        }
                    }
                }
                finally
                {
                    _provider.ReleaseBundle(this);
                }

                // Starts at most one polling thread even if FirstInit runs again.
                if (_updateThread == null)
                {
                    _updateThread = ThreadHelper.StartThread(UpdateProc);
                }
            }
            catch (Exception e)
            {
                EventsLogger.Current.ErrorMessage(this, e, "{E3A970D8-CFFA-41D0-805E-70F11AA20A13}");
            }
        }

        /// <summary>
        /// The data pack built from the row's Id and the shared provider goes to
        /// FromNativeWithDelay; the other fields are copied from the current reader row.
        /// </summary>
        private Analytic2Chromatogram CreateChromatogram(FbDataReader reader)
        {
            var chromatogram = new Analytic2Chromatogram { ProjectPath = Path };
            chromatogram
                .FromNativeWithDelay(
                new Analytic2ProjectDataPack
                ( reader["Id"].ToString(), _provider));
            chromatogram.Path = reader["Id"].ToString();
            chromatogram.Name = reader["Name"].ToString();
            // Joins the two columns with a dot, e.g. AnalysisNumber 3 and Number 12 give "3.12".
            chromatogram.Number = new ChromatogramNumber { Value = reader["AnalysisNumber"] + "." + reader["Number"] };
            chromatogram.Date = (DateTime)reader["DateTime"];
            chromatogram.Id = reader["Id"].ToString();
            chromatogram.Analyst = reader["Analyst"].ToString();
            chromatogram.Sample = reader["Sample"].ToString();
            var isMethod = reader["IsMethod"];
            if (isMethod != null && isMethod != DBNull.Value)
            {
                // The cast unboxes the column value as int; a DBNull column leaves IsMethod
                // unchanged.
                chromatogram.IsMethod = (int)isMethod == 1;
            }
            var calibrationValue = reader["IsCalibration"];
            if (calibrationValue != null)
            {
                if (!(calibrationValue is DBNull))
                {
                    // IsCalibration is used as an index into AvailablePurposes, and a DBNull
                    // column selects entry 0.
                    chromatogram.Purpose = chromatogram.AvailablePurposes[(int)calibrationValue];
                }else
                    chromatogram.Purpose = chromatogram.AvailablePurposes[0];
            }
            return chromatogram;
        }

        /// <summary>
        /// Cleared by Close to end the polling loop; it is volatile, so the thread sees the
        /// change promptly.
        /// </summary>
        private volatile bool _isUpdatesActual = true;

        /// <summary>
        /// Set by Close, so the polling pause ends at once and Close does not wait it out.
        /// </summary>
        private readonly ManualResetEvent _updatesStopped = new ManualResetEvent(false);

        private void UpdateProc()
        {
            // Path may carry a "localhost:" prefix; once it is stripped, a path that is not a
            // local file ends the thread before any polling.
            if (!File.Exists(Path.Replace("localhost:", "")))
            {
                return;
            }
            // Stays at DateTime.MinValue when no row matches or the read fails.
            var lastDate = DateTime.MinValue;
            try
            {
                // Uses the same filter as the polling query, so later polls return only matching
                // rows added after the newest one already loaded.
                using (var maxDateReader = _provider.GetReader($"SELECT MAX(DateTime) FROM TBL_Injections WHERE CalcMethod IS NOT NULL AND CalcMethod <> '' AND AnalysisNumber > 0", this))
                {
                    try
                    {
                        if (maxDateReader != null && (maxDateReader.Read() && !maxDateReader.IsDBNull(0)))
                        {
                            lastDate = maxDateReader.GetDateTime(0);
                        }
                    }
                    catch { }

                }
            }
            finally
            {
                _provider.ReleaseBundle(this);
            }

            while (_isUpdatesActual)
            {
                try
                {
                    using (
                        var reader = _provider.GetReader($"{ChromatogramsQuery} WHERE DateTime > {"@Date"} AND CalcMethod IS NOT NULL AND CalcMethod <> '' AND AnalysisNumber > 0",
                            this, new FbParameter("@Date", lastDate)))
                    {
                        if (reader == null) continue;
                        while (reader.Read())
                        {
                            var chromatogram = CreateChromatogram(reader);
                            Chromatograms.Add(chromatogram);
                            // Rows arrive in no set order, so lastDate keeps the latest date seen.
                            if (chromatogram.Date > lastDate) lastDate = chromatogram.Date;
                        }
                    }
                }
                finally
                {
                    _provider.ReleaseBundle(this);
                }
                // Waits up to 5000 ms between polls; Close sets the event, so the wait ends early
                // and the loop checks the flag again.
                _updatesStopped.WaitOne(5000);
            }
 

        }

        protected override void DeleteChromatogram(string path)
        {
            // Single quotes in the id are doubled so the whole id stays one SQL string literal.
            var commandText = $"Delete From TBL_Injections Where Id = '{path?.Replace("'", "''")}'";
            _provider.ExecuteCommand(commandText, true);
            
        }

        protected override string GetProjectId()
        {
            return Analytic2Consts.ID;
        }


        public override ChromatogramBase GetNewChromatogram()
        {
            return new Analytic2Chromatogram();
        }

        public override string CreateChromatogram(string chromatogramName, bool isMethod)
        {
            return null;
        }

        public override ExternalMenu ExternalMenu => null;

        #endregion

        public override void Close()
        {
            // The flag is cleared and the event set before Join, so the thread ends its wait and
            // exits; the provider is disposed only once the thread no longer uses it.
            base.Close();
            _isUpdatesActual = false;
            _updatesStopped.Set();
            _updateThread?.Join();
            _provider?.Dispose();
        }

        public override IEnumerable<string> GetChannelsNames(string chrmatogram)
        {
            using (var provider = new IbProvider(Path))
            {
                // Each call opens its own provider, and ToList runs the query before the using
                // block disposes it.
                return
                    provider.GetTable($"SELECT * FROM VIEW_Channels WHERE InjectionID = '{chrmatogram?.Replace("'", "''")}'")
                        .Rows.Cast<DataRow>()
                        .Select(row => row["Name"] as string)
                        .ToList();
            }
        }
    }
}

/*
 * Runs the search as a calculation over every chromatogram of the current project. Calculate
 * builds one SearchEngine from the settings, then loads and tests the chromatograms in parallel,
 * adding each match to a shared list. A background worker drains that list through CallOnPartCalc
 * about every 100 ms and updates Progress and State. The loop and the worker share the counter i,
 * the list and the isEnd flag, and Calculate waits for the worker's last flush before it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.Search.Properties;
using Welnovel.Controls.Common;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.ComponentModel;

namespace Welnovel.Analytic31.Search
{
    /// <summary>
    /// Расширенный поиск хроматограмм
    /// </summary>
    public class SearchExtension : DefaultCalculation
    {
        /// <summary>
        /// Returned by Id and by SearchSettings.IdCalculation, which ties the settings to this
        /// extension.
        /// </summary>
        public const string SearchExtensionId = "Welnovel.Analytic31.Search";

        /// <summary>
        /// Инициализирует экземпляр расширения
        /// </summary>
        public SearchExtension()
        {
            Settings = new SearchSettings();
            Enums.AddResourceManager(Resources.ResourceManager);
        }

        /// <summary>
        /// Настройки поиска
        /// </summary>
        public SearchSettings Settings { get; private set; }
        
        public override string Id
        {
            get { return SearchExtensionId; }
        }

        public override string Name
        {
            get
            {
                return Resources.SearchExtension_Name_Расширенный_поиск;
            }
        }

        public override string Icon
        {
            get
            {
                return Resources.ExtensionIcon;
            }
        }

        public override BaseSettings GetSettings()
        {
            return Settings;
        }

        public override void Calculate(CalculationObject param)
        {
            ReportResult = null;
            CallOnPartCalc(null);

            // The engine copies Settings at this point, so edits to the settings during the run do
            // not affect it.
            var engine = new SearchEngine(Settings);

            IAnalytic31View view = View;
            IDataStore dataStore = view.DataStore;
            // Copied to an array so the loop and the progress total work on one fixed set.
            string[] chroms = view.DataStore.ProjectProvider.Chromatograms.ToArray();
            int count = chroms.Length;

            // SingleThread gives one worker, any other value gives four.
            var po = new ParallelOptions
            {
                MaxDegreeOfParallelism = Settings.SearchEngineType == SearchEngineType.SingleThread
                    ? 1
                    : 4
            };

            int i = 0;
            var resultList = new List<SearchResult>();
            var sw = Stopwatch.StartNew();
            var reporter = new BackgroundWorker();
            bool isEnd = false;
            var reporterDone = new ManualResetEventSlim(false);
            NoMutexGenerator = true;

            var sm = CommonClasses.Utils.CreateSpeedMeter();
            sm.Start(1000);
            // Polls every 10 ms. Once more than 100 ms have passed, or the loop has ended, it
            // hands over the collected matches and reports progress as i out of count, e.g. 250 of
            // 1000 gives 25.0%.
            reporter.DoWork += (sender, args) =>
            {
                try
                {
                    while (true)
                    {
                        if ((sw.ElapsedMilliseconds > 100) || isEnd)
                        {
                            // The loop adds matches under the same lock, so each match is passed
                            // to CallOnPartCalc once and none is lost between that call and Clear.
                            lock (resultList)
                            {
                                CallOnPartCalc(resultList);
                                resultList.Clear();
                            }
                            Progress = 100.0 * i / count;
                            sm.UpdateSpeed();
                            State = string.Format("{0:F1}%       {1:F2} / {2:F2} (хр/сек)", Progress, sm.Speed, sm.SpeedTotal);
                            sw.Restart();

                            // Breaking only after the flush means matches found before isEnd was
                            // set are still reported.
                            if (isEnd)
                            {
                                break;
                            }
                        }

                        Thread.Sleep(10);
                    }
                }
                finally
                {
                    // Set in finally so that reporterDone.Wait does not block forever if reporting
                    // throws.
                    reporterDone.Set();
                }
            };
            reporter.RunWorkerAsync();

            try
            {
                Parallel.ForEach(chroms, po, (currentChrom, loopState) =>
                {
                    if (param.NeedAbort)
                    {
                        loopState.Stop();
                    }
                    
                    // Counted before loading, so progress includes chromatograms that fail to
                    // load.
                    Interlocked.Increment(ref i);
                    sm.Pass(1);

                    string string_id = dataStore.ProjectProvider.ConvertToDataProviderString(currentChrom, false);
                    // When the engine needs fields beyond the passport, the chromatogram is loaded
                    // completely, otherwise only its passport.
                    ChromatogramPackageEx package = LoadChromatogram(dataStore, string_id,
                        engine.FullLoad ? LoadOptions.Full : LoadOptions.Passport, -1, -1);

                    // A chromatogram that could not be loaded is skipped and counts as not
                    // matching.
                    if ((package != null) && (package.Package != null))
                    {
                        var chrom = package.Package.Chromatogram;
                        if (engine.IsSatisfies(chrom))
                        {
                            lock (resultList)
                            {
                                resultList.Add(ToSearchResult(string_id, chrom));
                            }
                        }
                    }
                });
            }
            catch (Exception exc)
            {
                // An exception from an iteration ends the loop and is only logged, and matches
                // found before it are still flushed.
                StaticLog.Log(exc);
            }
            finally
            {
                // Setting isEnd in finally lets the worker do its final flush and stop, whether
                // the loop completed, was stopped or threw.
                isEnd = true;
            }

            reporterDone.Wait();
            
            // On abort the method returns after the last flush. Otherwise Result and ReportResult
            // are cleared, and the matches reach the caller only through CallOnPartCalc.
            if (param.NeedAbort)
            {
                return;
            }

            Result = null;
            ReportResult = null;
        }

        private SearchResult ToSearchResult(string id, Chromatogram.Model.Chromatogram chrom)
        {
            return new SearchResult(id)
                       {
                           Number = chrom.Number,
                           DateTime = chrom.AnalyseDate,
                           Purpose = chrom.Purpose,
                           SampleName = chrom.Sample.Name,
                           Operator = chrom.User
                       };
        }

        private string ToString(Chromatogram.Model.Chromatogram chrom)
        {
            // Builds one tab-separated line: '#' and the number, the analysis date as
            // day.month.year hours:minutes:seconds, then a "title = value" pair for each non-empty
            // field.
            var sb = new StringBuilder(string.Format("#{0}\t{1:dd.MM.yyyy HH:mm:ss}", chrom.Number, chrom.AnalyseDate));

            AppendString(sb, "Назначение", chrom.Purpose.ConvertToString());
            AppendString(sb, "Оператор", chrom.User);
            AppendString(sb, "Образец", chrom.Sample.Name);

            return sb.ToString();
        }

        private void AppendString(StringBuilder sb, string title, string text)
        {
            // An empty field is left out rather than written as "title = ".
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            sb.Append("\t" + title + " = " + text);
        }
    }
}

/*
 * Readies analysis processors for a scheduled analysis task. For each sample it loads the method
 * package, merges calibration chromatograms, clears peak results and writes the package to a
 * uniquely named file in a shared temporary folder, remembering that file per processor; synthetic
 * samples skip the write. PrepareAnalysis then unlocks each processor and binds it to the
 * scheduler and task, returning an action that relocks and unbinds those still bound to that task.
 * A one-shot timer, re-armed on every preparation, deletes old method files. GetMethod resolves
 * the method and instrument method for both the instance and static mode helpers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Threading;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.Model
{
    internal class SchedulerAnalysisPreparer
    {
        /// <summary>
        /// Processor to path of the last method file written for it; entries are overwritten on
        /// each preparation and never removed here.
        /// </summary>
        private readonly ConcurrentDictionary<IAnalysisProcessor, string> _fileNames = new ConcurrentDictionary<IAnalysisProcessor, string>();
        private readonly SchedulerManager _scheduler;
        private readonly IInstrument2 _instrument;
        private readonly AnalysisProcessorManager _analysisProcessorManager;
        /// <summary>
        /// One folder per entry assembly name under common application data, computed once when the
        /// type initializes.
        /// </summary>
        private static readonly string TempFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel", Assembly.GetEntryAssembly().GetName().Name, "TempMethods");
        private const int MethodsAgeInDays = 1;
        private readonly Timer _cleaningTimer;

        public SchedulerAnalysisPreparer(SchedulerManager scheduler, IInstrument2 instrument, AnalysisProcessorManager analysisProcessorManager)
        {
            // The single-callback Timer constructor leaves the timer dormant until Change is
            // called; the callback only queues the cleaning as a work item.
            _cleaningTimer = new Timer(state => PanelThreadHelper.QueueUserWorkItem(CleanMethods));
            _scheduler = scheduler;
            _instrument = instrument;
            _analysisProcessorManager = analysisProcessorManager;
        }

        /// <summary>
        /// Deletes files created more than MethodsAgeInDays ago, e.g. a file created 25 hours ago
        /// exceeds one day and goes. Exceptions per file are swallowed, so a locked file does not
        /// stop the rest.
        /// </summary>
        private static void CleanMethods()
        {
            foreach (var file in Directory.EnumerateFiles(TempFolder).Select(f => new FileInfo(f)))
            {
                try
                {
                    if (DateTime.Now - file.CreationTime > TimeSpan.FromDays(MethodsAgeInDays))
                        File.Delete(file.FullName);
                }
                catch {}
            }
        }

        public Action PrepareAnalysis(int startChannel, AnalysisTask task)
        {
            // All is also true for an empty sample list, so an empty task gets the same no-op
            // release action.
            if (task.SampleInfos.All(si => si.Purpose == AnalysisChromatogramPurpose.Synthetic))
            {
                return () => { };
            }

            // Due in 5 seconds with period 0 fires once; each new preparation restarts the delay,
            // postponing cleaning.
            _cleaningTimer.Change(5 * 1000, 0);

            var processors = new List<IAnalysisProcessor>();

            // Iterates a snapshot, so changes to SampleInfos during preparation do not break the
            // loop.
            foreach (var sampleInfo in task.SampleInfos.ToArray())
            {
                EventsLogger.Info(this, "Подготовка анализа Проба: " + sampleInfo.SampleName);

                sampleInfo.Volume = task.PeripheralSettings.Volume;
                sampleInfo.SamplingDate = sampleInfo.SamplingDate;
                sampleInfo.Dilution = sampleInfo.Dilution;
                sampleInfo.SamplingPlace = sampleInfo.SamplingPlace;
                sampleInfo.Analyst = task.Analyst;
                sampleInfo.Comments = sampleInfo.Comments;

                // The channel passed to the manager is startChannel minus one, e.g. 1 becomes 0.
                var processor = _analysisProcessorManager[sampleInfo.Project, startChannel - 1];
                processor.ChannelsSelectionPriority = ChannelsSelectionPriority.Scheduler;

                // The file is written before unlocking, so once the processor is unlocked
                // GetSchedulerFileName already returns the new file. With runMethod false the
                // instrument mode is not sent here.
                PrepareMethod(processor, sampleInfo, task, false);
                var package = new AnalysisPackage { AnalysisTask = task, SampleInfo = sampleInfo };

                // The three fields change under a lock on the processor, so code locking the same
                // object sees them change together.
                lock (processor)
                {
                    EventsLogger.Debug(this, $"Разблокирую AnalysisProcessor proj = {processor.Project} start = {processor.StartChannel}");
                    processor.Scheduler = _scheduler;
                    processor.IsLocked = false;
                    processor.AnalysisPackage = package;
                }
                processors.Add(processor);
            }

            // Only processors still bound to this scheduler and this task are released, so one
            // that a later preparation has rebound is left untouched.
            return () => EnumerableHelper.ProcessAll(processors.Where(p => p.Scheduler == _scheduler && p.AnalysisPackage != null && ((AnalysisPackage)p.AnalysisPackage).AnalysisTask == task),
                p =>
                {
                    lock (p)
                    {
                        EventsLogger.Debug(this, $"Блокирую AnalysisProcessor proj = {p.Project} start = {p.StartChannel}");
                        p.IsLocked = true;
                        p.AnalysisPackage = null;
                        p.Scheduler = null;
                    } 
                });
        }

        /// <summary>
        /// Returns null when no method has been written for this processor.
        /// </summary>
        public string GetSchedulerFileName(IAnalysisProcessor processor, string project)
        {
            string fileName;
            _fileNames.TryGetValue(processor, out fileName);
            return fileName;
        }

        public void SetInstrumentMode(AnalysisSampleInfo sampleInfo, AnalysisTask task)
        {
            ChromatogramPackage package;
            string modeXml;
            ChromatogramPackage instrumentPackage;

            // Here the second out argument is the instrument method, which is the same object as
            // the method unless instrument methods are enabled and that file exists.
            GetMethod(task, sampleInfo, out instrumentPackage, out package);

            // Records the mode's provider as the last method before the mode XML is sent to the
            // instrument.
            LastMethodHelper.Instance.LastMethod = MethodHelper.GetMode(package, out modeXml).Chromatogram.Provider;

            EventsLogger.Info(this, "Передан метод: " + package.Chromatogram.Provider);

            _instrument.SetModeXml(ModeType.Method, modeXml);
        }

        /// <summary>
        /// Same resolution as SetInstrumentMode, still updating the last method, but returns the
        /// XML instead of sending it.
        /// </summary>
        public static string GetInstrumentMode(AnalysisSampleInfo sampleInfo, AnalysisTask task)
        {
            ChromatogramPackage method2;
            string methodXml;
            ChromatogramPackage instrumentMethod;
            GetMethod(task, sampleInfo, out instrumentMethod, out method2);
            LastMethodHelper.Instance.LastMethod = MethodHelper.GetMode(method2, out methodXml).Chromatogram.Provider;
            return methodXml;
        }

        private void PrepareMethod(IAnalysisProcessor processor, AnalysisSampleInfo sampleInfo, AnalysisTask task, bool runMethod)
        {
            EventsLogger.Debug(this, "Подготовка метода +");
            // Creating an existing directory does nothing, so this is safe on every call.
            Directory.CreateDirectory(TempFolder);
            if (runMethod)
                SetInstrumentMode(sampleInfo, task);
            ChromatogramPackage chromatogramPackage;
            Calibration loadedCalibration;
            Calibration currentCalibration;
            string fileName;
            ChromatogramPackage package;
            GetMethod(task, sampleInfo, out chromatogramPackage, out package);
            // Returns before writing, so a synthetic sample leaves any earlier _fileNames entry
            // for this processor as it was.
            if (sampleInfo.Purpose == AnalysisChromatogramPurpose.Synthetic)
                return;
            // When the method itself is a calibration chromatogram but the sample is not a
            // calibration, a copy of it joins the package's chromatogram set.
            if (chromatogramPackage.Chromatogram.Purpose == ChromatogramPurpose.Calibration && sampleInfo.Purpose != AnalysisChromatogramPurpose.Calibration)
                chromatogramPackage.Chromatograms.Add(chromatogramPackage.Chromatogram.DeepClone());
            // Loaded calibration is tied to this task and sample; current calibration is looked up
            // by project, method and start channel.
            loadedCalibration = _scheduler.Scheduler.Calibrations[task, sampleInfo];
            currentCalibration = _scheduler.Scheduler.Calibrations[sampleInfo.Project, sampleInfo.Method, task.PeripheralSettings.StartChannel];
            // The chromatogram set is replaced when a current calibration exists and either a
            // loaded one exists or the sample uses the last-date method while the current version
            // is below 1. E.g. version 0, last-date method, no loaded calibration: set cleared,
            // then refilled from the current calibration.
            if (currentCalibration != null &&
                    ((sampleInfo.IsLastDateMethod && currentCalibration.Version < 1) || loadedCalibration != null))
            {
                if (currentCalibration != null)
                {
                    chromatogramPackage.Chromatograms.Clear();
                    // A loaded calibration marked new leaves the set empty after clearing.
                    if (loadedCalibration == null || !loadedCalibration.IsNew)
                    {
                        // Prefers the current calibration's method file (its chromatograms plus
                        // its main chromatogram); otherwise loads each listed chromatogram file,
                        // skipping any that return null.
                        if (!string.IsNullOrEmpty(currentCalibration.Method) && File.Exists(currentCalibration.Method))
                        {
                            var pkg = LoadMethod(currentCalibration.Method);
                            if (pkg != null)
                            {
                                foreach (var chromatogram in pkg.Chromatograms)
                                {
                                    chromatogramPackage.Chromatograms.Add(chromatogram);
                                }
                                chromatogramPackage.Chromatograms.Add(pkg.Chromatogram);
                            }
                        }
                        else
                        {
                            foreach (var chromatogram in currentCalibration.Chromatograms)
                            {
                                var pkg = LoadMethod(chromatogram);
                                if (pkg != null)
                                {
                                    chromatogramPackage.Chromatograms.Add(pkg.Chromatogram);
                                }
                            }
                        }
                    }
                }
            }

            chromatogramPackage.Chromatogram.Parent = chromatogramPackage.Chromatogram.Provider;
            SampleInfoHelper.CopyToChromatogram(sampleInfo, chromatogramPackage.Chromatogram, AccountsHelper.ActiveAccount == null ? null : AccountsHelper.ActiveAccount.Name);
            fileName = GetFileName(sampleInfo);
            // Zeroes every result in both Calculation and Calculation2 for each peak, so the
            // written method carries peaks without earlier results.
            chromatogramPackage.Chromatogram.Channels.SelectMany(ch => ch.Peaks).ProcessAll(p => { p.Calculation.Area = 0; p.Calculation.Height = 0; p.Calculation.Concentration = 0; p.Calculation.AreaPercent=0; p.Calculation.HeightPercent=0; p.Calculation2.Area = 0; p.Calculation2.Height = 0; p.Calculation2.Concentration = 0; p.Calculation2.AreaPercent = 0; p.Calculation2.HeightPercent = 0; });
            ChromatogramPackageSerializer.Serialize(chromatogramPackage, fileName, DataFormat.Xml, ChromatogramPackageDepth.FullPackage, CompressionOption.Normal);
            // Recorded only after serialization succeeds; if it throws, the previous file stays
            // mapped.
            _fileNames[processor] = fileName;
            EventsLogger.Debug(this, "Подготовка метода -");
        }

        /// <summary>
        /// The method comes from its file, or is a new empty package when the name is empty or the
        /// file is missing. The instrument method is loaded from its own file only when the parent
        /// scheduler's settings enable it and that file exists; otherwise it is the same object as
        /// the method. Exceptions propagate; the finally still logs the exit.
        /// </summary>
        internal static void GetMethod(AnalysisTask task, AnalysisSampleInfo sampleInfo, out ChromatogramPackage method, out ChromatogramPackage instrumentMethod)
        {
            EventsLogger.Debug(nameof(SchedulerAnalysisPreparer), "GetMethod+");
            try
            {
                var parent = task.GetParent<Scheduler>();
                string methodFileName = MethodHelper.GetMethodFileName(sampleInfo, info => info.GetMethodName());
                EventsLogger.Debug(nameof(SchedulerAnalysisPreparer), "SourceMethodFile = " + methodFileName);
                string instrumentMethodFileName = MethodHelper.GetInstrumentMethodFileName(sampleInfo);
                EventsLogger.Debug(nameof(SchedulerAnalysisPreparer), "SourceInstrumentMethodFile = " + instrumentMethodFileName);

                EventsLogger.Debug(nameof(SchedulerAnalysisPreparer), $"SourceMethodFile Exists = {File.Exists(methodFileName)}");
                method = string.IsNullOrEmpty(methodFileName) || !File.Exists(methodFileName) ? new ChromatogramPackage() : LoadMethod(methodFileName);

                string parent2 = method.Chromatogram.Parent;
                instrumentMethod = ((!parent.Settings.UseInstrumentMethod ? true :
                    string.IsNullOrEmpty(instrumentMethodFileName) ? true :
                    !File.Exists(instrumentMethodFileName))) ? method : LoadMethod(instrumentMethodFileName);
                    
            }
            finally
            {
                EventsLogger.Debug(nameof(SchedulerAnalysisPreparer), "GetMethod-");
            }
            
        }

        private string GetFileName(AnalysisSampleInfo sampleInfo)
        {
            // E.g. method "Oil.mthx" gives "Oil_Scheduler_" plus 32 hex digits plus ".mthx"; an
            // empty method gives "Synthetic_Scheduler_…". The GUID makes each call's file
            // distinct.
            return Path.Combine(TempFolder, string.Format("{0}_Scheduler_{1}.mthx", string.IsNullOrEmpty(sampleInfo.Method) ? "Synthetic" : Path.GetFileNameWithoutExtension(sampleInfo.Method), Guid.NewGuid().ToString("N")));
        }

        private static ChromatogramPackage LoadMethod(string fileName)
        {
            return MethodHelper.GetPackage(fileName);
        }
    }
}

/*
 * Runs chromatogram processing and sample-based merging, either synchronously or on
 * BackgroundWorker threads, and hands the results back through callbacks. Report processes in a
 * chromatogram's process list are found or created by CheckReport and switched on or off by
 * SetupReport and EnqueueReport. The smart or standard report is chosen by a delegate that can be
 * set only once. ExecuteCalc runs an IProcessEngine and turns its failures into engine messages.
 * The async entry points pack their inputs, ticket and attached object into BGParams subclasses,
 * do the work in DoWork and pass a result object to the caller's callback on completion.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.Connection;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Model.Properties;

#endregion

namespace Welnovel.Analytic31.DataProcess
{
    public interface IProcessEngine
    {
        void ClearMessages();

        /// <summary>
        /// Returns the processed data; ExecuteCalc takes only its Package and writes it back into
        /// the caller's PluginData.
        /// </summary>
        PluginData Run(PluginData data, ProjectSettings projectSettings, bool clone);

        void Cancel();
    }

    /// <summary>
    /// Result of ExecuteAsync; Exception is null when the action returned normally.
    /// </summary>
    public class ExecutedResultAsync : Object
    {
        /// <summary>
        /// Ticket and AttachedObject are passed through unchanged, so the callback can match the
        /// result to the request that started it.
        /// </summary>
        internal ExecutedResultAsync(DataProcessing.BGActionParams pParams, Exception exception = null)
        {
            Ticket = pParams.Ticket;
            AttachedObject = pParams.AttachedObject;
            Exception = exception;
        }

        public object AttachedObject { get; private set; }

        public string Ticket { get; private set; }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// Result of the async calculation and merge paths; the constructor used depends on which kind
    /// of params the worker ran with.
    /// </summary>
    public class ExecutedChromatogramPackageResultAsync : ExecutedChromatogramPackageResult
    {
        public object AttachedObject { get; private set; }

        public string Ticket { get; private set; }

        public bool IsCanceled { get; set; }

        /// <summary>The data the processes ran on (null after a merge)</summary>
        public PluginData PluginData { get; private set; }

        internal ExecutedChromatogramPackageResultAsync(DataProcessing.BGCalcParams bgParams, Exception exception = null)
            : base(bgParams.PluginData.Package, exception)
        {
            PluginData = bgParams.PluginData;
            AttachedObject = bgParams.AttachedObject;
            Ticket = bgParams.Ticket;
        }

        internal ExecutedChromatogramPackageResultAsync(DataProcessing.BGMergeParams bgParams, Exception exception = null)
            : base(bgParams.DestPackage, exception)
        {
            AttachedObject = bgParams.AttachedObject;
            Ticket = bgParams.Ticket;
        }
    }

    /// <summary>
    /// IsSucces starts as true exactly when no exception is given, but both it and Exception stay
    /// settable so callers can override them.
    /// </summary>
    public class ExecutedChromatogramPackageResult
    {
        public ChromatogramPackage ChromatogramPackage { get; private set; }

        public bool IsSucces { get; set; }

        public Exception Exception { get; set; }

        public ExecutedChromatogramPackageResult(ChromatogramPackage chromatogramPackage, Exception exception=null)
        {
            ChromatogramPackage = chromatogramPackage;
            Exception = exception;
            IsSucces = exception == null;
        }
    }

    public static class DataProcessing
    {
        /// <summary>
        /// Synchronises the read of the incoming PluginData in ExecuteCalc across callers on
        /// different threads.
        /// </summary>
        private static readonly object LockObject = new object();

        private static Func<bool> _isSmartReportDelegate;

        /// <summary>
        /// Prepares the engine with the chromatogram's processes, then makes sure the smart report
        /// process exists. Finally it disables every report process, so a report is present in the
        /// list but is never run by default.
        /// </summary>
        public static void ProcessQueueByDefault(this Chromatogram.Model.Chromatogram chromatogram)
        {
            ProcessEngine.Instance.Prepare(chromatogram.Processes,true);
            CheckReport(chromatogram, true);
            foreach (Process process in chromatogram.Processes.Where(a => ProcessesUtils.IsReportProcess(a.Id)))
            {
                process.IsEnabled = false;
            }
        }

        /// <summary>
        /// Picks the smart report id when forced or when IsSmartReport is true, and the standard id
        /// otherwise. If no process with that id exists, a disabled one is appended, so the caller
        /// always gets a process back, for example to enable it.
        /// </summary>
        public static Process CheckReport(this Chromatogram.Model.Chromatogram chromatogram, bool forceSmart = false)
        {
            Processes processes = chromatogram.Processes;
            string idReport = forceSmart || IsSmartReport ? "Rennodex.Chromatogram.SmartReport.Process" : "Rennodex.Chromatogram.FReport.Process";
            Process reportProcess = processes.FirstOrDefault(a => a.Id == idReport);
            if (reportProcess == null)
            {
                reportProcess = new Process(idReport) { IsEnabled = false };
                processes.Add(reportProcess);
            }
            return reportProcess;
        }

        /// <summary>
        /// Leaves the report setup alone when the caller has already chosen explicit processes;
        /// otherwise the package's own process list is adjusted.
        /// </summary>
        public static void SetupReport(PluginData pluginData, bool? isReport)
        {
            if (pluginData.Processes.Any()) return;

            SetupReport(pluginData.Package, isReport);
        }

        /// <summary>
        /// After the report is enabled, the run is narrowed to a single process: the first enabled
        /// report process in the chromatogram. If none is enabled, pluginData.Processes is left as
        /// it was.
        /// </summary>
        public static void EnqueueReport(PluginData pluginData)
        {
            SetupReport(pluginData, true);

            var process = pluginData.Package.Chromatogram.Processes.FirstOrDefault(a => a.IsEnabled && ProcessesUtils.IsReportProcess(a.Id));
            if (process == null)
            {
                return;
            }
            pluginData.Processes = new[] { process };
        }

        /// <summary>
        /// The setter accepts a delegate only while none is stored; any later non-null assignment
        /// throws. Assigning null leaves the slot open for another assignment.
        /// </summary>
        public static Func<bool> IsSmartReportDelegate
        {
            get { return _isSmartReportDelegate; }
            set
            {
                if (_isSmartReportDelegate != null)
                {
                    throw new Analytic31Exception("IsSmartReportDelegate");
                }
                _isSmartReportDelegate = value;
            }
        }

        /// <summary>
        /// Without a delegate this is false, so CheckReport falls back to the standard report id.
        /// </summary>
        private static bool IsSmartReport
        {
            get
            {
                Func<bool> function = IsSmartReportDelegate;
                return function != null && function.Invoke();
            }
        }

        /// <summary>
        /// A null or false isReport leaves every report process disabled. True enables exactly the
        /// one report chosen by IsSmartReport, creating it if needed.
        /// </summary>
        public static void SetupReport(ChromatogramPackage package, bool? isReport)
        {
            //Сбрасываем все отчёты
            foreach (Process process in package.Chromatogram.Processes.Where(a => ProcessesUtils.IsReportProcess(a.Id)))
            {
                process.IsEnabled = false;
            }

            if (isReport == true)
            {
                package.Chromatogram.CheckReport(false).IsEnabled = true;
            }
        }

        /// <summary>
        /// Holds the original sample lists keyed by channel guid. It also keeps its own PluginData,
        /// taken from MemberwiseClone, whose Package is replaced with a DeepClone of the package.
        /// </summary>
        internal class PrepareResult
        {
            public Dictionary<string, IList<double>> Dic { get; private set; }

            public PluginData PluginData { get; private set; }

            public PrepareResult(PluginData pluginData, Dictionary<string, IList<double>> dic)
            {
                Dic = dic;
                PluginData = pluginData.MemberwiseClone();
                PluginData.Package = PluginData.Package.DeepClone();
            }
        }

        /// <summary>
        /// Only acts while the chromatogram is being recorded, and returns null otherwise, which
        /// PostCalcProcess treats as nothing to restore.
        /// </summary>
        private static PrepareResult PrepareToCalc(PluginData pd)
        {
            Chromatogram.Model.Chromatogram chromatogram = pd.Package.Chromatogram;
            if (chromatogram.GetInRecord())
            {
                Dictionary<string, IList<double>> dic = new Dictionary<string, IList<double>>();
                foreach (Channel channel in pd.Package.Chromatogram.Channels)
                {
                    // Only channels whose sample data implements IRecordData are swapped: the live
                    // list is stored in the dictionary and the channel gets its Clone, so
                    // processing does not run on the list still being recorded into.
                    var recordData = channel.Samples.Data as IRecordData;
                    if (recordData != null)
                    {
                        // The guid is the dictionary key that PostCalcProcess uses to put the
                        // original list back; two channels with the same guid would make Add
                        // throw.
                        channel.EnsureGuid();
                        dic.Add(channel.GetGuid(), channel.Samples.Data);
                        channel.Samples.Data = (IList<double>)recordData.Clone();
                    }
                }
                // Built after the swap, so the stored package is cloned from channels that already
                // hold the cloned lists.
                return new PrepareResult(pd, dic);
            }
            return null;
        }

        /// <summary>
        /// Reverses PrepareToCalc: every channel whose guid is in the dictionary gets its original
        /// sample list back. Nothing happens if either argument or the package is null, or if
        /// recording has stopped.
        /// </summary>
        private static void PostCalcProcess(PluginData pd, PrepareResult prepareResult)
        {
            if (pd == null || prepareResult == null) return;

            ChromatogramPackage chromatogramPackage = pd.Package;
            if (chromatogramPackage == null) return;

            var dic = prepareResult.Dic;

            Chromatogram.Model.Chromatogram srcChromatogram = chromatogramPackage.Chromatogram;
            if (srcChromatogram.GetInRecord())
            {
                Channels srcChannels = srcChromatogram.Channels;
                // Locks the channel collection while the data references are replaced.
                lock (srcChannels)
                {
                    foreach (Channel srcChannel in srcChannels)
                    {
                        string guid = srcChannel.GetGuid();
                        if (!string.IsNullOrEmpty(guid) && dic.ContainsKey(guid))
                        {
                            srcChannel.Samples.Data = dic[guid];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears old engine messages, runs the engine and stores the returned package in pd. Any
        /// exception is turned into messages by ProcessException instead of being thrown.
        /// </summary>
        public static ExecutedChromatogramPackageResult ExecuteCalc(IProcessEngine processEngine, PluginData pd, ProjectSettings projectSettings, bool clone)
        {
            try
            {
                processEngine.ClearMessages();

                //Высчитываем (time-comsuming)
                PluginData pluginData;
                lock (LockObject)
                {
                    pluginData = pd;
                }

                PluginData rez = processEngine.Run(pluginData, projectSettings, clone);
                // Runs only after Run has returned, so on failure pd.Package is still the package
                // from before the call.
                pd.Package = rez.Package;
                return new ExecutedChromatogramPackageResult(pd.Package);
            }
            catch (Exception e)
            {
                // The returned result carries no Exception, so IsSucces is true here as well; the
                // failure is visible only through the engine's messages.
                return ProcessException(pd.Package, e, processEngine);
            }
        }

        /// <summary>
        /// Walks the whole exception tree from Enumerate. Wrapper AggregateExceptions are skipped
        /// because their inner exceptions are visited on their own. ProcessExceptions become error
        /// messages with their Action, cancellation becomes an info message, and anything else is
        /// logged.
        /// </summary>
        private static ExecutedChromatogramPackageResult ProcessException(ChromatogramPackage package, Exception ex, IProcessEngine engine)
        {
            // The engine must be a BaseAsyncCalculation to reach its Messages collection.
            var baseAsyncCalculation = (BaseAsyncCalculation)engine;
            foreach (Exception exception in ex.Enumerate().ToArray())
            {
                if (exception is AggregateException) { }
                else if (exception is ProcessException)
                {
                    var processException = (ProcessException)exception;
                    baseAsyncCalculation.Messages.Add(new Message(MessageType.Error, processException.Message,
                        baseAsyncCalculation.Messages.Source, processException.Action));
                }
                else if (exception is OperationCanceledException)
                {
                    baseAsyncCalculation.Messages.Add(new Message(MessageType.Info, Resources.DataProcessing_ProcessException_Расчёт_отменён));
                }
                else
                {
                    StaticLog.Log(exception);
                }
            }

            //Всегда будет возвращаться перерасчитанная картинка
            return new ExecutedChromatogramPackageResult(package);
        }

        /// <summary>
        /// Yields the exception, then its InnerException chain depth-first, and then for an
        /// AggregateException its other inner exceptions with their own trees. For example, an
        /// AggregateException holding A and B yields the aggregate, A and B.
        /// </summary>
        public static IEnumerable<Exception> Enumerate(this Exception e)
        {
            if (e == null) yield break;
            yield return e;

            foreach (Exception exception in Enumerate(e.InnerException))
            {
                yield return exception;
            }

            var aggregate = e as AggregateException;
            if (aggregate == null) yield break;
            if (aggregate.InnerExceptions == null) yield break;

            // AggregateException.InnerException is the first entry of InnerExceptions and was
            // already walked above, so it is excluded to avoid yielding it twice.
            foreach (Exception exception in
                aggregate.InnerExceptions.Where(exception => exception != aggregate.InnerException))
            {
                foreach (Exception exception2 in Enumerate(exception))
                {
                    yield return exception2;
                }
            }
        }

        /// <summary>
        /// Common payload of the background workers: the completion callback plus the ticket and
        /// attached object copied into the result.
        /// </summary>
        internal abstract class BGParams<T>
        {
            public string Ticket { get; private set; }
            public Action<T> Calculated { get; private set; }
            public object AttachedObject { get; private set; }

            protected BGParams(Action<T> calculated, String ticked, object attachedObject)
            {
                Calculated = calculated;
                Ticket = ticked;
                AttachedObject = attachedObject;
            }
        }

        internal class BGActionParams : BGParams<ExecutedResultAsync>
        {
            internal BGActionParams(Action<ExecutedResultAsync> calculated, string ticked, object attachedObject)
                : base(calculated, ticked, attachedObject)
            {
            }
        }

        internal class BGCalcParams : BGParams<ExecutedChromatogramPackageResultAsync>
        {
            public PluginData PluginData { get; private set; }

            public BGCalcParams(PluginData pluginData, Action<ExecutedChromatogramPackageResultAsync> calculated, String ticket, object attachedObject)
                : base(calculated, ticket, attachedObject)
            {
                PluginData = pluginData;
            }
        }

        /// <summary>
        /// Couples ExecuteAsync's result with its callback so the RunWorkerCompleted handler needs
        /// only e.Result.
        /// </summary>
        internal class BGResult
        {
            public ExecutedResultAsync Result { get; private set; }
            public Action<ExecutedResultAsync> Calculated { get; private set; }

            public BGResult(BGActionParams bgParams, Exception exception = null)
            {
                Result = new ExecutedResultAsync(bgParams, exception);
                Calculated = bgParams.Calculated;
            }
        }

        /// <summary>
        /// Same role as BGResult for the calculation and merge workers, which share
        /// BgRunWorkerCompleted.
        /// </summary>
        internal class BGChromatogramPackageResult
        {
            public ExecutedChromatogramPackageResultAsync Result { get; private set; }
            public Action<ExecutedChromatogramPackageResultAsync> Calculated { get; private set; }

            public BGChromatogramPackageResult(BGCalcParams bgParams, Exception exception = null)
            {
                Result = new ExecutedChromatogramPackageResultAsync(bgParams, exception);
                Calculated = bgParams.Calculated;
            }

            public BGChromatogramPackageResult(BGMergeParams bgMergeParams, Exception exception = null)
            {
                Result = new ExecutedChromatogramPackageResultAsync(bgMergeParams, exception);
                Calculated = bgMergeParams.Calculated;
            }
        }

        /// <summary>
        /// Wraps a bare package in a new PluginData so it follows the same path as the main
        /// overload.
        /// </summary>
        public static void ExecuteCalcAsync(IProcessEngine processEngine,
            ChromatogramPackage chromatogramPackage, ProjectSettings projectSettings,
            Action<PluginData> beforeCalc, Action<ExecutedChromatogramPackageResultAsync> calculated,
            String ticket = null, object attachedObject = null)
        {
            ExecuteCalcAsync(processEngine, new PluginData { Package = chromatogramPackage }, projectSettings,
                beforeCalc, calculated, ticket, attachedObject);
        }

        public static void ExecuteCalcAsync(IProcessEngine processEngine, 
                                            PluginData pd, ProjectSettings projectSettings, 
                                            Action<PluginData> beforeCalc, 
                                            Action<ExecutedChromatogramPackageResultAsync> calculated,
                                            String ticket = null, object attachedObject = null)
        {
            // Messages are cleared on the calling thread before the worker starts; ExecuteCalc
            // clears them again on the worker.
            processEngine.ClearMessages();

            var bw = new BackgroundWorker();
            bw.DoWork += (sender, args) =>
            {
                // Each worker thread gets the application culture before it does any work.
                Language.SetupThreadCulture();
                if (beforeCalc != null)
                {
                    try
                    {
                        // beforeCalc runs on the worker thread and receives the same PluginData
                        // the engine will process. If it throws, the engine is not run and the
                        // exception goes to the callback.
                        beforeCalc(((BGCalcParams)args.Argument).PluginData);
                    }
                    catch (Exception ex)
                    {
                        args.Result = new BGChromatogramPackageResult((BGCalcParams)args.Argument, ex);
                        return;
                    }
                }
                var bgParams = (BGCalcParams)args.Argument;
                // clone is always true on this path.
                var res = ExecuteCalc(processEngine, bgParams.PluginData, projectSettings, true);
                // As the ProcessException path shows, res.Exception is null even when the engine
                // failed, so this result reports success unless beforeCalc threw.
                args.Result = new BGChromatogramPackageResult(bgParams, res.Exception);
            };
            // The callback is invoked from RunWorkerCompleted, which BackgroundWorker raises on
            // the synchronisation context captured at RunWorkerAsync, such as the UI thread.
            bw.RunWorkerCompleted += BgRunWorkerCompleted;
            bw.RunWorkerAsync(new BGCalcParams(pd, calculated, ticket, attachedObject));
        }

        /// <summary>
        /// Runs an arbitrary action on a worker thread with the attached object as its argument,
        /// then reports completion with any exception it threw.
        /// </summary>
        public static void ExecuteAsync(Action<object> action,
            Action<ExecutedResultAsync> executed,
            String ticket = null, object attachedObject = null)
        {
            var bw = new BackgroundWorker();
            bw.DoWork += (sender, args) =>
            {
                Language.SetupThreadCulture();
                var bgParams = (BGActionParams)args.Argument;
                Exception exception = null;
                try
                {
                    action(bgParams.AttachedObject);
                }
                catch (Exception e)
                {
                    exception = e;
                }
                args.Result = new BGResult(bgParams, exception);
            };
            bw.RunWorkerCompleted += (sender, args) =>
            {
                var bgResult = (BGResult)args.Result;
                var calculated = bgResult.Calculated;
                // A null callback is allowed; the action still runs but nobody is notified.
                if (calculated != null)
                {
                    calculated(bgResult.Result);
                }
            };
            bw.RunWorkerAsync(new BGActionParams(executed, ticket, attachedObject));
        }

        public static void ProcessBySampleAsync(ChromatogramPackage samplePackage, ChromatogramPackage destPackage,
            ProcessBySampleParams processParams,
            Action<ExecutedChromatogramPackageResultAsync> calculated,
            String ticket = null, object attachedObject = null)
        {
            // The merge result carries DestPackage and the ticket, so DestPackage is the package
            // changed by ProcessBySample.
            var bw = new BackgroundWorker();
            bw.DoWork += (sender, args) =>
            {
                Language.SetupThreadCulture();
                var bgParams = (BGMergeParams)args.Argument;
                // A failure of ProcessBySample is caught and reported in the result; the result is
                // marked successful only when it returns normally.
                try
                {
                    ProcessBySample(bgParams.SamplePackage, bgParams.DestPackage, processParams);
                }
                catch (Exception ex)
                {
                    args.Result = new BGChromatogramPackageResult(bgParams, ex);
                    return;
                }
                args.Result =
                    new BGChromatogramPackageResult(bgParams) { Result = { IsSucces = true } };
            };
            bw.RunWorkerCompleted += BgRunWorkerCompleted;
            bw.RunWorkerAsync(new BGMergeParams(samplePackage, destPackage, calculated, ticket, attachedObject));
        }

        /// <summary>
        /// The sample package is passed to the merge logic as a DeepClone, while destPackage is
        /// passed as is and receives the result.
        /// </summary>
        public static void ProcessBySample(ChromatogramPackage samplePackage, ChromatogramPackage destPackage, ProcessBySampleParams processParams)
        {
            Logic.ProcessBySample(
                samplePackage.DeepClone(), destPackage, processParams, null);
        }

        /// <summary>
        /// Params for the merge worker; the callback receives DestPackage through
        /// ExecutedChromatogramPackageResultAsync.
        /// </summary>
        internal class BGMergeParams : BGParams<ExecutedChromatogramPackageResultAsync>
        {
            public ChromatogramPackage SamplePackage { get; private set; }

            public ChromatogramPackage DestPackage { get; private set; }

            public BGMergeParams(ChromatogramPackage samplePackage, ChromatogramPackage destPackage, 
                Action<ExecutedChromatogramPackageResultAsync> calculated, string ticket, object attachedObject)
                : base(calculated, ticket, attachedObject)
            {
                SamplePackage = samplePackage;
                DestPackage = destPackage;
            }
        }

        private static void BgRunWorkerCompleted(
            object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Result is read without checking e.Error; the DoWork handlers catch the merge and
            // before-calc failures and report them through Result.
            var bgChromatogramPackageResult = (BGChromatogramPackageResult)e.Result;
            // The callback may be null; the work has already finished, so nothing further happens.
            var calculated = bgChromatogramPackageResult.Calculated;
            if (calculated != null)
            {
                calculated(bgChromatogramPackageResult.Result);
            }
        }
    }
}

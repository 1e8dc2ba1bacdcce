/*
 * Runs a configured chain of process plugins over chromatogram data through one shared engine
 * instance. Prepare fills a process list with the default template, taken from the plugins whose
 * Order is positive. Run executes each enabled process in order, looks up its plugin and reports
 * progress and errors through Messages. RunAsync first cancels any earlier run, then starts Run on
 * a cloned copy of the data in a background task. The background task and Cancel share one
 * cancellation source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Chromatogram.Manager.Helpers;
using Welnovel.Chromatogram.Manager.Properties;
using Welnovel.Chromatogram.Model;
using Process = Welnovel.Chromatogram.Model.Process;

namespace Welnovel.Chromatogram.Manager
{
    public class ProcessEngine
    {
        private static readonly Lazy<ProcessEngine> LazyInstance = new Lazy<ProcessEngine>();
        public static ProcessEngine Instance { get { return LazyInstance.Value; } }

        public event Action<string, int, int> OnProgress;

        public readonly Messages Messages = new Messages();

        /// <summary>
        /// Signals the running job and then drops the source, so later calls do nothing until
        /// RunAsync creates a new one.
        /// </summary>
        public void Cancel()
        {
            if (_cancelSource == null)
                return;

            _cancelSource.Cancel();
            _cancelSource = null;
        }

        public void Prepare(ICollection<Process> processes, bool reset = false)
        {
            // A list that already has items is kept unless reset is true. An empty list, or any
            // list when reset is true, is cleared and refilled.
            if (processes.Count > 0 && !reset) return;
            processes.Clear();

            //Processes in default template
            foreach (var info in PluginFactory.Processes.Where(p => p.Order > 0).OrderBy(p => p.Order))
            {
                processes.Add(new Process(info));
            }
        }

        public PluginData Run(PluginData data, bool clone)
        {
            // The Package is replaced with a DeepCloneEx copy, so plugins do not change the
            // caller's package.
            if (clone)
            {
                data = data.MemberwiseClone();
                data.Package = data.Package.DeepCloneEx();                
            }

            var parallel = new ParallelOptions();
            // With no active source the token stays the default one, which is never cancelled. A
            // plain synchronous Run therefore cannot be cancelled.
            if (_cancelSource != null) 
                parallel.CancellationToken = _cancelSource.Token;

            var i = 0;
            var processesToBeExecuted = data.Processes.Where( process => process.IsEnabled).ToArray();
            foreach ( var process in processesToBeExecuted )
            {
                // Cancellation is checked only between processes and raises
                // OperationCanceledException, which RunAsync reports as a cancellation.
                parallel.CancellationToken.ThrowIfCancellationRequested();
                
                var plugin = PluginFactory.Processes[ process ];
                if ( plugin == null && PluginFactory.CustomProcesses != null )
                    plugin = PluginFactory.CustomProcesses.FirstOrDefault( a => a.Id == process.Id );
                
                // A missing plugin is logged and skipped, and the counter is not advanced. For
                // example, with three enabled processes where the second is missing, progress is
                // reported as (A,0,3), (C,1,3), then ("",3,3).
                if ( plugin == null )
                {
                    Messages.Source = Resources.Msg_ProcessQueue;
                    Messages.Error(string.Format(Resources.Msg_ProcessIsNotFound, process.Id));
                }
                else
                {

                    if ( OnProgress != null )
                    {
                        OnProgress.Invoke(plugin.Name, i++, processesToBeExecuted.Count());
                    }

                    Messages.Source = plugin.Name;

                    // Plugins that implement IPluginInitSettings get their settings before Run,
                    // with the same data and Extras.
                    var init = plugin as IPluginInitSettings;
                    if (init != null)
                        init.InitSettings(data, process.Extras);
                    
                    plugin.Run(data, process.Extras, Messages, parallel);
                }
            }

            if ( OnProgress != null )
            {
                OnProgress.Invoke(string.Empty, processesToBeExecuted.Count(), processesToBeExecuted.Count());
            }

            return data;
        }

        private CancellationTokenSource _cancelSource;

        public void RunAsync(PluginData data, Action<PluginData, AggregateException, string> result)
        {
            // Only one asynchronous run is active at a time. Any earlier run is cancelled before
            // the new source is created.
            Cancel();
            _cancelSource = new CancellationTokenSource();

            var task = new Model.Helpers.CultureWrapper<PluginData>(() => Run(data, clone: true), null);
            // The token only stops the task if it is cancelled before the task starts. LongRunning
            // asks for a dedicated thread for the whole chain.
            var state = Task.Factory.StartNew(() => task.Invoke(null), _cancelSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

            state.ContinueWith(task_ =>
            {
                // This is null when the task succeeds. Enumerate on null yields nothing, so
                // exceptions is then empty.
                var aggregate = task_.Exception;
                var exceptions = aggregate.Enumerate().ToArray();
                var isCanceled = false;

                foreach (var exception in exceptions)
                {
                    var process = exception as ProcessException;
                    if (process != null)
                    {
                        Messages.Error(process.Message, process.Action);
                        isCanceled = true;
                    }

                    if (exception is OperationCanceledException)
                    {
                        Messages.Info(Resources.Msg_OperationCanceled);
                        isCanceled = true;
                    }
                }

                // The Id is read from the caller's data, not from the clone that the plugins
                // changed.
                var saveChromatogramId = data.Package.Chromatogram != null ? data.Package.Chromatogram.Id : null;

                // The result is null whenever the task faulted, was cancelled or raised any
                // exception. The aggregate is passed on only for failures that were neither a
                // ProcessException nor a cancellation. For example, a plugin that throws
                // OperationCanceledException produces an Info message and result(null, null, id).
                result(task_.IsFaulted || task_.IsCanceled || exceptions.Any() ? null : task_.Result,
                    task_.IsCanceled || isCanceled ? null : aggregate, saveChromatogramId);
            });
        }
    }
}

/*
 * A scheduler task that, at its single sync point, runs the active processing sections as a
 * diagnostic sequence. Work walks the active sections and their active items in order, gives each
 * item the scheduler's instrument, runs ordinary items and logs each result, and collects
 * summarizing items to run afterwards over all results. The _processing flag is set when the
 * engine starts and cleared when it stops; Work checks it before each item, and GetNextCycleStep
 * returns it to the scheduler. Initialize subscribes to the engine and must be called first;
 * Dispose unsubscribes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Scheduler.Engines;
using Welnovel.Panel.Scheduler.Helpers;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Tasks.Events.Model;
using ProcessingManager = Welnovel.Panel.Scheduler.Tasks.Events.Model.ProcessingManager;

namespace Welnovel.Panel.Scheduler.Tasks.Events
{
    public class TestVacuumTask:SchedulerTask
    {
        public const int MaxSectionsCount = 4;
        
        #region Fields

        private readonly ManualResetEvent _confirmEvent = new ManualResetEvent(false);

        private readonly ObservableCollection<SchedulerSyncPoint> _internalSyncPoints = new ObservableCollection<SchedulerSyncPoint>();

        private bool _processing;

        private ProcessingManager _processingManager = new ProcessingManager();
        private bool _wereExpanded;

        #endregion

        #region .ctor

        public TestVacuumTask()
        {
            // The scheduler reaches Work through this sync point's Work delegate.
            _internalSyncPoints.Add(new SchedulerSyncPoint { Id = "{86D3248F-9E64-4D58-BF89-D9B9796C5E01}", Name = "VacuumTest", Work = Work });
        }

        #endregion

        #region Support methods
        
        private void SubscribeEngine()
        {
            // Unsubscribing first keeps repeated Initialize calls from attaching the handlers
            // twice.
            UnsubscribeEngine();
            
            Engine.OnStart += EngineStarted;
            Engine.OnStop += EngineStopped;
        }
        
        private void UnsubscribeEngine()
        {
            Engine.OnStart -= EngineStarted;
            Engine.OnStop -= EngineStopped;
        }
        
        /// <summary>
        /// Clears _processing so Work returns false before its next item, and interrupts every
        /// interruptible item in every section, active or not.
        /// </summary>
        private void EngineStopped(SchedulerTaskEngine engine)
        {
            _processing = false;

            _confirmEvent.Set();

            foreach (var section in ProcessingManager.Sections)
            {
                var interruptibleItems = section.Items.OfType<IInterruptibleProcessingItem>();

                foreach (var interruptibleItem in interruptibleItems) interruptibleItem.Interrupt();
            }
        }

        private void EngineStarted(SchedulerTaskEngine engine)
        {
            _processing = true;
        }
        
        private bool? Work()
        {
            // IsExpanded is forced true for the run and restored in finally, even if an item
            // throws.
            _wereExpanded = IsExpanded;
            IsExpanded = true;
            try
            {
                SchedulerManager manager = SchedulerElementHelper.GetParent<SchedulerManager>(this);
                IPeripheralSupport instrument = manager.Instrument;

                var results = new ProcessingResults();

                var summarizingItems = new List<ISummarizingProcessingItem>();

                // ToArray takes a snapshot of the active sections before the loop starts.
                foreach (ProcessingSection section in ProcessingManager.Sections.Where(s => s.IsActive).ToArray())
                    foreach (ProcessingItem item in section.Items.Where(i => i.IsActive))
                    {
                        // The check runs before each item, so an item already inside Work
                        // finishes, and stopping here also skips every summarizing item.
                        if (!_processing)
                            return false;

                        item.Init(instrument);

                        // Summarizing items are only collected here; they run after every other
                        // item in all sections, even those placed after them.
                        var summarizingItem = item as ISummarizingProcessingItem;
                        if (summarizingItem != null)
                        {
                            summarizingItems.Add(summarizingItem);
                            continue;
                        }

                        ProcessingResult result = item.Work();

                        // The section is attached so the log line starts with the section name; an
                        // Error status marks that log entry as an error.
                        result.Section = section;
                        results.Add(result);

                        manager.Log.NewEvent();
                        manager.Log.NewMessage(result.Section.Name + " - " + result.Message, 
                            result.Status == ProcessingStatus.Error, "Diagnostics");
                    }

                // If any summarizer returns false, _processing becomes true and GetNextCycleStep
                // asks for another cycle; if all return true, or there are none, _processing
                // becomes false. Example: two summarizers return true and false, so summarized is
                // false and _processing is true.
                bool summarized = true;

                foreach (ISummarizingProcessingItem item in summarizingItems)
                {
                    if (!item.Summarize(results, manager, this)) summarized = false;
                }

                _processing = !summarized;

                return true;
            }
            finally
            {
                IsExpanded = _wereExpanded;
            }
        }

        #endregion
        
        #region Properties

        public ProcessingManager ProcessingManager
        {
            get { return _processingManager; }
            set
            {
                SetProperty(ref _processingManager, value, ProcessingManagerPropertyName);
            }
        }

        public const string ProcessingManagerPropertyName = "ProcessingManager";
        
        #endregion

        #region Overrides of SchedulerTask

        public override string Id
        {
            get { return "TestVacuumTask"; }
        }

        public override string Name
        {
            get { return Panel.Scheduler.Properties.Resources.TestVacuumTask_Name; }
        }

        protected override ObservableCollection<SchedulerSyncPoint> InternalSyncPoints => _internalSyncPoints;

        /// <summary>
        /// True from engine start until the engine stops or a run ends with every summarizer
        /// returning true.
        /// </summary>
        public override bool GetNextCycleStep() => _processing;

        public override void PrepareToNextAnalysis(SchedulerEvent @event)
        {
        }

        public override void Initialize()
        {
            SubscribeEngine();
        }

        public override SchedulerTask CreateInstance() => new TestVacuumTask();
        
        #endregion

        #region Overrides of SchedulerTask
        
        public override void Dispose()
        {
            UnsubscribeEngine();
        }

        #endregion
    }
}

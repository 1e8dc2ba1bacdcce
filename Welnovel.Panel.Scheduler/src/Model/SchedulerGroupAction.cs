/*
 * Base for a scheduler action applied to a group of tasks, carrying plugin metadata, an identifier
 * and its task collection, and the result type its completion reports.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.Log;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.Model
{
    /// <summary>
    /// Result of confirming a group action: its outcome plus the analysis tasks to run again.
    /// </summary>
    public class SchedulerGropActionCalcResult
    {
        public SchedulerGroupActionResult ExecutionResult { get; set; }
        public AnalysisTask[] TasksToRepeat { get; set; }
    }

    public abstract class SchedulerGroupAction : SchedulerElement, IPluginMetadata
    {
        /// <summary>
        /// Defaults to a new GUID as 32 hex digits; the setter lets a stored value replace it.
        /// </summary>
        private string _id = Guid.NewGuid().ToString("N");
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Excluded from XML serialization, so tasks are not stored with the action.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<SchedulerTask> Tasks => _tasks;

        readonly ObservableCollection<SchedulerTask> _tasks = new ObservableCollection<SchedulerTask>();

        protected SchedulerGroupAction()
        {

        }

        public abstract string ActionId { get; }
        public abstract uint ColorId { get; }
        public abstract string Name { get; }
        public abstract string Icon { get; }
        public abstract string DisabledIcon { get; }
        /// <summary>
        /// Produces a new action of the same kind.
        /// </summary>
        public abstract SchedulerGroupAction CreateInstance();

        public abstract SchedulerGroupAction Run();
        public abstract SchedulerGropActionCalcResult ConfirmCompletion();
    }
}

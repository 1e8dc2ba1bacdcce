/*
 * Defines scheduler sync points that carry a panel stage and a peripheral channel and show the
 * sample-prepare icon. The pre-stage subclass adds no members, so code can tell the two kinds
 * apart only by type.
 */
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Scheduler.Model;
using Welnovel.Panel.Scheduler.Properties;

namespace Welnovel.Panel.Scheduler.Tasks.Analysis
{
    public class StageSchedulerSyncPoint : SchedulerSyncPoint
    {
        private IPanelStage _stage;
        public IPanelStage Stage
        {
            get { return _stage; }
            // The setter is internal, and it raises the Stage notification on every assignment,
            // even when the value is unchanged.
            internal set
            {
                _stage = value;
                RaisePropertyChanged("Stage");
            }
        }

        public IPeripheralChannel PeripheralChannel { get; internal set; }

        public StageSchedulerSyncPoint(IPanelStage stage, IPeripheralChannel channel)
        {
            Stage = stage;
            PeripheralChannel = channel;
            Icon = Resources.SamplePrepareIcon;
        }
    }

    public class PreStageSchedulerSyncPoint : StageSchedulerSyncPoint
    {
        public PreStageSchedulerSyncPoint(IPanelStage stage, IPeripheralChannel channel) : base(stage, channel)
        {
        }
    }
}

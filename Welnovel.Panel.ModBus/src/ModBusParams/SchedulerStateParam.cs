/*
 * Reports through a ushort register whether the scheduler's current task is set to repeat. The
 * value is read from the global executor's scheduler on each request, and is 0 when no executor or
 * scheduler is available. A global event named SchedulerTaskEngineRestartFlag triggers a Value
 * change notification so that readers refresh.
 */
using Welnovel.ModBus.Slave;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.ModBus.Helper;
using Welnovel.Panel.ModBus.Properties;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class SchedulerStateParam : UShortParam
    {
        public SchedulerStateParam()
        {
            // This subscribes to a static event, and Dispose unhooks it so the instance can be
            // released.
            GlobalEvents.OnEvent += OnValueChanged;
        }

        private void OnValueChanged(string name, object arg2)
        {
            if (name != "SchedulerTaskEngineRestartFlag")
                return;

            RaisePropertyChanged(nameof(Value));
        }

        protected override ushort GetValue()
        {
            var commandExecutor = ModBusCommandExecutorProvider.CommandExecutor;
            if (commandExecutor == null)
                return 0;

            var scheduler = commandExecutor.GetScheduler();
            return scheduler?.GetIsCurrentTaskRepeat() ?? 0;
        }

        public override string Name
        {
            get { return ToString(); }
        }

        public override string ToString()
        {
            return Resources.RepeatCurrentTask;
        }

        /// <summary>
        /// This has no setter or initializer, so it always returns null.
        /// </summary>
        public override string Description { get; }

        public override void Dispose()
        {
            GlobalEvents.OnEvent -= OnValueChanged;
            base.Dispose();
        }
    }
}

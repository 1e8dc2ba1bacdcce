/*
 * One stage offered to the panel, carrying its type, name, a bindable status and the engine to
 * which TdsDevice.Execute routes it.
 */
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.Helpers;

namespace Welnovel.Periphery.TDS2
{
    internal class TdsStage : NotifyPropertyChanged, IPanelStage
    {
        public TdsStage(string name, TdsStageType stageType, TdsEngine engine)
        {
            StageType = stageType;
            // The assembly name and the stage type joined by an underscore, so stages of the same
            // type share one id across engines.
            StageId = string.Format("{0}_{1}", "Welnovel.Periphery.TDS2", StageType);
            Name = name;
            Engine = engine;
        }

        public TdsStageType StageType { get; private set; }
        public string Name { get; private set; }

        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        public string StageId { get; private set; }

        public TdsEngine Engine { get; private set; }

        private string _status;
    }
}

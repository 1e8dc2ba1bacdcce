using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Periphery.LAS2.Helpers
{
    /// <summary>
    /// The stages of one injection: washing before it (a pre-stage), the method up to the injection,
    /// and the wait for the autosampler after it.
    /// </summary>
    public enum LASStageTypes
    {
        PreInjection,
        /// <summary>LASCommunication.Execute runs the method up to the injection for this name; GetStages makes it as PreInjection.</summary>
        Injection = PreInjection,
        PostInjection,
        Washing
    }

    /// <summary>
    /// A stage of an LAS2 injection as the Panel's scheduler shows and runs it.
    /// </summary>
    public class LASStage : NotifyPropertyChanged, IPanelStage
    {
        private string _status;

        public LASStage(string name, LASStageTypes stageType)
        {
            Name = name;
            StageType = stageType;
            StageId = Plugin.ID + "_" + stageType;
        }

        public LASStageTypes StageType { get; private set; }

        public LASSettings Settings { get; set; }

        public string Name { get; private set; }

        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        public string StageId { get; private set; }
    }
}

/*
 * Describes one ASHS stage for the panel. The stage has an identifier and a display name fixed
 * from the stage type, the settings, and a Status text whose setter goes through SetProperty.
 */
using System.Runtime.Serialization;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASHS.Properties;

namespace Welnovel.Periphery.ASHS {
  [DataContract]
  public class HSPanelStage : BasePropertyChanged, IPanelStage {
    private string _status;

    public HSPanelStage(HSSettings settings, PanelStageType stageType) {
      Settings = settings;
      // The enum is appended by name, so PanelStageType.Injecting gives the id
      // Welnovel.Periphery.ASHS_Injecting.
      StageId = "Welnovel.Periphery.ASHS_" + stageType;
      // Only SamplePreparing and Injecting get a localized name; any other stage type is shown under
      // the fixed name "ASHS".
      Name = stageType == PanelStageType.SamplePreparing ? Resources.Stage_Sample_preparation : stageType == PanelStageType.Injecting ? Resources.Stage_Sample_injection : "ASHS";
    }

    #region IPanelStage implementation

    public string Name { get; private set; }

    public string Status {
      get => _status;
      set => SetProperty(ref _status, value, "Status");
    }

    public HSSettings Settings { get; set; }

    public bool IsPreStage { get; set; }

    public string StageId { get; set; }

    #endregion
  }
}

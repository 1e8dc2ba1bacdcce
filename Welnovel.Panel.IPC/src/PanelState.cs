/*
 * State snapshot returned by IPanel.GetState: the current PanelStage paired with a StageTime
 * double. PanelStage lists the stages with implicit sequential values.
 */
using System.Runtime.Serialization;

namespace Welnovel.Panel.IPC
{
    [DataContract(Name = "PanelState")]
    public class PanelState
    {
        [DataMember]
        public double StageTime { get; set; }
        [DataMember]
        public PanelStage Stage { get; set; }
    }

    [DataContract(Name = "PanelStage")]
    public enum PanelStage
    {
        [EnumMember]
        Null = 0,
        [EnumMember]
        Preparation,
        [EnumMember]
        Waiting,

        [EnumMember]
        Firing,

        [EnumMember]
        Ready,

        [EnumMember]
        BlowingPreparation,

        [EnumMember]
        Blowing,

        [EnumMember]
        Economy,

        [EnumMember]
        Cooling,

        [EnumMember]
        Analysis,

        [EnumMember]
        FatalError,
    }
}

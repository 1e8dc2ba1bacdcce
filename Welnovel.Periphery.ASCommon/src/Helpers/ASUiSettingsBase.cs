/*
 * A generic settings bundle of a configuration, arrays of modes and sample preparations, and
 * per-mode parameter states. Each ASUiModeParameterState ties a mode id string to its parameter
 * infos.
 */
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon.Helpers
{
    public class ASUiSettingsBase<M, S, C>
        
    {
        public C Configuration { get; set; }

        public M[] Modes { get; set; }

        public S[] SamplePreparations { get; set; }

        public ASUiModeParameterState[] ModeParametersStates { get; set; }
    }

    public class ASUiModeParameterState
    {
        public string ModeId { get; set; }
        public StateParameterInfo[] ParameterInfo { get; set; }
    }
}

/*
 * Extends the generic UI settings bundle with a hardware configuration of a fourth type.
 */
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASCommon.Helpers
{
   public class HWConfigASUiSettingsBase<M, S, C, HWC> :ASUiSettingsBase< M, S, C>
        
    {
        public HWC HardConfig { get; set; }
    }
}

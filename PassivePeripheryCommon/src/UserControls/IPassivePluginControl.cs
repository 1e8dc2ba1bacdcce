/*
 * Requires a plugin control to expose settable periphery settings and a master reference.
 */
using Welnovel.Panel.Periphery.Common;

namespace PassivePeripheryCommon.UserControls
{
    public interface IPassivePluginControl
    {
        PassivePeripherySettings Settings { get; set; }
        IPeripheryPluginMaster Master { get; set; }
    }
}

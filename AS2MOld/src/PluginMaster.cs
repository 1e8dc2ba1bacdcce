/*
 * Holds the host master set in Init; Analysis reads it.
 */
using Welnovel.Panel.Periphery.Common;

namespace AS2MOld
{
    internal static class PluginMaster
    {
        static public IPeripheryPluginMaster Current { get; set; }

    }
}

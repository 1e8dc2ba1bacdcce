using Welnovel.Panel.Periphery.Common;

namespace PassivePeripheryCommon.Helpers
{
    /// <summary>
    /// Хранилище текущего плагина
    /// </summary>
    public static class PluginMaster
    {
        /// <summary>
        /// Плагин
        /// </summary>
        public static IPeripheryPluginMaster Current { get; set; }
    }
}

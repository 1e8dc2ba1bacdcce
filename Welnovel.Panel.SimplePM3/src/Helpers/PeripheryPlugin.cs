namespace Welnovel.Panel.SimplePM3.Helpers
{
    /// <summary>
    /// Id prefixes of the periphery plugins ("Welnovel.Periphery.AS2M"...); PrefixN is the prefix
    /// of the older ids written with an underscore.
    /// </summary>
    internal static class PeripheryPlugin
    {
        public const string Prefix = "Welnovel.Periphery.";
        public const string PrefixN = "Welnovel.Periphery";
    }
}

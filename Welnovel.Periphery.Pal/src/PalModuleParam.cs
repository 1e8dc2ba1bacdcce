/*
 * A module setting, such as MaxIndex or RackItemType, looked up by xKey.
 */
namespace Welnovel.Periphery.Pal
{
    public class PalModuleParam
    {
        public string xKey { get; set; }

        public string Value { get; set; }
    }
}

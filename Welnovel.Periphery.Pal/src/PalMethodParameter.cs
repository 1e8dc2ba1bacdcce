/*
 * A method parameter identified by xKey, with its value held as a string.
 */
namespace Welnovel.Periphery.Pal
{
    public class PalMethodParameter
    {
        public string Type { get; set; }

        public string xKey { get; set; }

        public string Value { get; set; }
    }
}

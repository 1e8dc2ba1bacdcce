/*
 * Extension checks that compare a parameter's register span with a requested range, or with
 * another parameter's span.
 */
namespace Welnovel.ModBus.Slave.Helpers
{
    internal static class AddressHelper
    {
        /// <summary>
        /// Проверка на вхождение
        /// </summary>
        public static bool IsInRange(this ModBusParam param, 
            ushort address, ushort quantity)
        {
            // Matches if the parameter starts inside the requested range, or the range starts
            // inside the parameter. For example, a parameter at 10 with Length 4 covers 10..13,
            // and a request for address 12, quantity 5 matches by the second test.
            if (param.Address >= address && param.Address <= address + quantity - 1) return true;
            return address >= param.Address && address <= (param.Address + param.Length - 1);
        }

        /// <summary>
        /// Проверка на пересечение
        /// </summary>
        public static bool IsCrossing(this ModBusParam param1, 
            ModBusParam param2)
        {
            // Equal starts always overlap. Otherwise the later start must fall before the other's
            // end, which is exclusive: a span at 10 with Length 2 and a span at 12 do not cross.
            if (param1.Address == param2.Address) return true;
            if (param1.Address > param2.Address &&
                param1.Address < param2.Address + param2.Length) return true;
            return param2.Address > param1.Address && param2.Address < param1.Address + param1.Length;
        }
    }
}

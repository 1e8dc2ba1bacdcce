/*
 * Yields slave IDs 1 to 254; stopping at i < 255 keeps the byte counter from wrapping to 0 and
 * looping forever.
 */
using System.Collections.Generic;

namespace Welnovel.ModBus.Slave.UI.UserControls
{
    internal static class SlaveIdGenerator
    {
        public static IEnumerable<byte> Ids
        {
            get
            {
                for (byte i = 1; i < 255; i++)
                {
                    yield return i;
                }
            }
        }


    }
}

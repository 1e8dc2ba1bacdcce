/*
 * Bit flags for start channels 1 to 3, which can be combined with |.
 */
using System;

namespace Welnovel.Panel.Periphery.Common
{
    [Flags]
    public enum StartChannels
    {
        Start1 = 1,
        Start2 = 2,
        Start3 = 4,
    }
}

/*
 * Each member is a single bit, so values combine with OR. For example, A1 | ON is 33.
 */
using System;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.Others
{
    [Flags]
    public enum RelayFlags
    {
        A1 = 1,
        A2 = 2,
        AND = 4,
        INV = 8,
        NL = 16,
        ON = 32,
        OFF = 64,
        KZ = 128
    }
    
    [Flags]
    public enum LedFlags
    {
        A1 = 1,
        A2 = 2,
        /// <summary>
        /// Bit 4 is RL here, but it is AND in RelayFlags. The other bits match between the two
        /// enums.
        /// </summary>
        RL = 4,
        INV = 8,
        NL = 16,
        ON = 32,
        OFF = 64,
        KZ = 128
    }
}

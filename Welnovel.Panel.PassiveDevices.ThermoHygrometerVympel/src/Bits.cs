using System;

namespace Welnovel.Panel.PassiveDevices.ThermoHygrometerVympel
{
    /// <summary>
    /// Single-bit masks of the device's 32-bit error word, named by the value of the bit.
    /// </summary>
    [Flags]
    internal enum Bits : uint
    {
        /// <summary>
        /// Each member is one bit, named by its value: _1 is bit 0 and _2147483648 is bit 31. Flags
        /// allows combinations, so _1 | _4 is 5.
        /// </summary>
        _1 = 1U,
        _2 = 2U,
        _4 = 4U,
        _8 = 8U,
        _16 = 16U,
        _32 = 32U,
        _64 = 64U,
        _128 = 128U,
        _256 = 256U,
        _512 = 512U,
        _1024 = 1024U,
        _2048 = 2048U,
        _4096 = 4096U,
        _8192 = 8192U,
        _16384 = 16384U,
        _32768 = 32768U,
        _65536 = 65536U,
        _131072 = 131072U,
        _262144 = 262144U,
        _524288 = 524288U,
        _1048576 = 1048576U,
        _2097152 = 2097152U,
        _4194304 = 4194304U,
        _8388608 = 8388608U,
        _16777216 = 16777216U,
        _33554432 = 33554432U,
        _67108864 = 67108864U,
        _134217728 = 134217728U,
        _268435456 = 268435456U,
        _536870912 = 536870912U,
        _1073741824 = 1073741824U,
        /// <summary>
        /// Bit 31 exceeds int.MaxValue, so this member needs the uint base.
        /// </summary>
        _2147483648 = 2147483648U,
    }
}

using System;

namespace Welnovel.Panel.CommonPM3
{
    /// <summary>
    /// Which value of a parameter a PM3 command carries and how the instrument treats it. The letters
    /// S, A, M, W are single flags that can be combined (MsdProcessor writes S | A | M | W); every
    /// named kind is its own value, as the driver switches on them one by one.
    /// </summary>
    [Flags]
    public enum ParamType
    {
        None = 0,
        M = 1,
        A = 1 << 1,
        S = 1 << 2,
        W = 1 << 3,
        Measured = M,
        Assigned = A,
        Write = W,
        Controlled = 1 << 4,
        Auto = 1 << 5,
        Int8 = 1 << 6,
        String = 1 << 7,
        Logic = 1 << 8,
        Binary = 1 << 9,
        Description = 1 << 10,
        KeepAlive = 1 << 11,
        Prog = 1 << 12,
        HeaderData = 1 << 13,
        Limits = 1 << 14,
        Command = 1 << 15,
        CommandParam = 1 << 16,
        NonEmptyParam = 1 << 17,
        InputOutput = 1 << 18,
        Output = 1 << 19,
        Method = 1 << 20,
        UncachedFlashChange = 1 << 21,
        DataVolam = 1 << 22,
        Realtime = 1 << 23,
        RealtimeClearFlag = 1 << 24,
    }

    /// <summary>Kind of the items a command's data holds.</summary>
    public enum DataType : byte
    {
        Empty = 0,
        Logic = 1,
        Int = 2,
        Double = 3,
        String = 4,
        Binary = 5,
        IntArray = 6,
        DoubleArray = 7,
        StringArray = 8,
    }
}

/*
 * Each style is one bit, so styles combine with OR, e.g. Right|Sum gives 34; Auto (0) sets none.
 */
using System;

namespace Welnovel.AnalogTransmitter.DataProvider.SpecialCalc
{
    [Flags]
    public enum CellStyle
    { Auto = 0, Left = 1, Right = 2, Center = 4, Error = 8, Warn = 16, Sum = 32, BorderTop = 64, BorderRight = 128, BorderBottom = 256, }
}

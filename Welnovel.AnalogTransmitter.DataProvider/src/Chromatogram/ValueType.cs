/*
 * Numeric codes for which value is read: Concentration is 0 and each FormulaN is N+1, so Formula9
 * is 10.
 */
using System;
using System.ComponentModel;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.Chromatogram
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ValueType
    {
        Concentration = 0, 
        Formula0 = 1, 
        Formula1 = 2, 
        Formula2 = 3, 
        Formula3 = 4, 
        Formula4 = 5, 
        Formula5 = 6, 
        Formula6 = 7, 
        Formula7 = 8, 
        Formula8 = 9, 
        Formula9 = 10, 
    }
}

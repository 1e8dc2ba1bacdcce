/*
 * Error codes run from 0 to 36 with no gaps. ResourceEnumConverter turns each one into text by
 * looking up the resource ChromatographError_ plus the member name, and falls back to the bare
 * name. Renaming a member therefore changes the resource key it needs.
 */
using System.ComponentModel;
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum ChromatographError
    {
        /// <summary>
        /// Zero is an error member here, so an uninitialized ChromatographError reads as
        /// IgnitionImposible rather than as no error.
        /// </summary>
        IgnitionImposible = 0,
        FatalError = 1,
        NoAnyMakeUpGas = 2,
        LowDetectorTemperature = 3,
        HydroGenNotSet = 4,
        TdLassThenOven = 5,
        NoReserveMemory = 6,
        OneOfModulesDisconnected = 7,

        Tcd1SpiralOveHeat = 8,
        Tcd2SpiralOverHeat = 9,

        Tcd1IncreaseOffset = 10,
        Tcd2IncreaseOffset = 11,

        FeyIsOff = 12,

        OvenTempMoreThenBlocking = 13,
        OvenMoreThanTd1 = 14,
        OvenMoreThanTd2 = 15,
        OneOfTemMoreThanBlocking = 16,

        Tcd3SpiralOverHeat = 17,
        Tcd3IncreaseOffset = 18,

        PressureIncorrect = 19,

        Ccd1SpiralOverHeat = 20,
        Ccd1IncreaseOffset = 21,
        Ccd2SpiralOverHeat = 22,
        Ccd2IncreaseOffset = 23,
        Ccd3SpiralOverHeat = 24,
        Ccd3IncreaseOffset = 25,

        DetectorsListChanged = 26,
        WrongDetectorAddress = 27,
        TemperaturesListChanged = 28,
        GasesListChanged = 29,

        ValvesMissing = 30,
        MethodRuningPrrohibited = 31,
        ConfigurationChanged = 32,
        TemeratureChannelHeaterFailure = 33,
        ValveFailure = 34,
        ChromatographLocked = 35,
        EndToEndPacketRequired = 36,
    }
}

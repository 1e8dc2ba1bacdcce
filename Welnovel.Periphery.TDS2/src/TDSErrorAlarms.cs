/*
 * Alarm codes 0 to 31, each with an explicit value, so a name keeps its number even if members are
 * reordered.
 */
namespace Welnovel.Periphery.TDS2
{
    public enum TdsErrorAlarms
    {
        /// <summary>
        /// Zero is the no-alarm state.
        /// </summary>
        Nothing = 0,
        /// <summary>
        /// Codes 1 through 8 are each named as a fatal error of one unit.
        /// </summary>
        TrapFatalError = 1,
        ValveFatalError = 2,
        TubeFatalError = 3,
        LineFatalError = 4,
        AuxFatalError = 5,
        BubblerFatalError = 6,
        VialFatalError = 7,
        ContSensorFatalError = 8,
        /// <summary>
        /// Codes 9 to 11 report a missing gas.
        /// </summary>
        NoCarrierGas = 9,
        NoBlowingGas = 10,
        NoWasteGas = 11,
        NoTightness = 12,
        ValveSetupError = 13,
        ManipulatorIsInInitializingState = 14,
        ProtectionActivated = 15,
        TemperaturesChanged = 16,
        GasesChanged = 17,
        CranesChanged = 18,
        ValvesChanged = 19,
        CaseFanNotWork = 20,
        TrapFanNotWork = 21,
        SoftAndPowerModuleMismatch = 22,
        ModuleProgrammingError = 23,
        GlobalSoftCenterError = 24,
        FilterChangeRequired = 25,
        TrapChangeRequired = 26,
        PowerModuleError = 27,
        ManipulatorError = 28,
        EngineSensorNotDefined = 29,
        TemperatureSensorDisappeared = 30,
        /// <summary>
        /// Highest defined code, 31.
        /// </summary>
        UnknownPowerModuleError = 31
    }
}

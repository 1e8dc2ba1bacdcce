/*
 * Manipulator arm error codes, explicitly numbered 0 to 8.
 */
namespace Welnovel.Periphery.TDS2
{
    public enum TdsArmError
    {
        /// <summary>
        /// Zero denotes no error.
        /// </summary>
        Nothing = 0,
        ReplaceGasLineRubberSeal = 1,
        LossTubeFromGripWhileDriving = 2,
        ThereisNoTubeInGrip = 3,
        InterferenceInTubeMountingPosition = 4,
        ManipulatorLiftLock = 5,
        ErrorMovingTubeSeal = 6,
        LockTheMovementOfTheTubeFromTheThermostat = 7,
        /// <summary>
        /// Highest code, named as the unknown-error case.
        /// </summary>
        UnknownError = 8,
    }
}

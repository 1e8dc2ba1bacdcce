/*
 * Choices for an unacceptable calibration: stop, repeat once, repeat until accepted, or use the
 * last accepted calibration.
 */
using System.ComponentModel;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.GroupActions.Calibration
{
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum CalibrationUnacceptableActions
    {
        StopSequence,
        RepeatOnce,
        RepeatUntilAccepted,
        UseLastAcceptedCalibration
    }
}

/*
 * Lists the states an analysis can be in, each fixed to an explicit value from 0 to 8.
 */
using PassivePeripheryCommon.Helpers;
using System.ComponentModel;

namespace PassivePeripheryCommon
{
    /// <summary>
    /// TypeDescriptor-based conversions of these values use ResourceEnumConverter.
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum AnalysisStatus
    {
        Waiting = 0x00,
        Analysis = 0x01,
        Finished = 0x02,
        Missing = 0x03,
        Paused = 0x04,
        RunMethod = 0x05,
        WaitingStart = 0x06,
        Interrupted = 0x07,
        NotActive = 0x08,
    }
}

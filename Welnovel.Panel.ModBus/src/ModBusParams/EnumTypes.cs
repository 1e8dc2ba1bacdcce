/*
 * Defines the value types, parameter kinds and command codes used by the Modbus parameters.
 * Command enums number their members by position starting at None = 0. The connection status is a
 * bit set whose combined members name reportable states.
 */
using System;
using System.ComponentModel;
using Welnovel.Panel.ModBus.Helper;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public enum PanelParamValueType
    {
        Short, UShort,
        Int, UInt,
        Float, FloatInverse,
        Double, DoubleInverse,
        String
    }

    /// <summary>
    /// The resource converter supplies localized display names, which are used in parameter
    /// descriptions.
    /// </summary>
    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum SampleInfoParamType
    {
        SamplingPlace,
        SampleName,
        SamplingDate,
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum PanelParamType
    {
        Measured,
        Assigned,
        Controlled, 
        Wrong
    }

    public enum ApplicationCommand
    {
        None, Open, Show, Close, Restart, RunAnalytic
    }

    public enum ChromatographCommand
    {
        /// <summary>
        /// Member order fixes the numeric codes, so inserting or reordering members changes what a
        /// written value means.
        /// </summary>
        None, Connect, Disconnect, RunConfig, RunMethod1, RunMethod2, Start1, Start2, Stop1, Stop2, ShutDown,
        Restart,
        Cooling,
        Ignition
    }

    public enum SchedulerCommand
    {
        /// <summary>
        /// The low byte of a scheduler command register holds one of these codes, counted by
        /// position from None = 0.
        /// </summary>
        None, Start, Stop, Pause, RepeatCurrent, SkipCurrent
    }

    [Flags]
    public enum InstrumentConnectionStatus
    {
        /// <summary>
        /// Each flag is one bit, so states combine by OR. For example, OnSession is 0x01 | 0x02 |
        /// 0x04 = 0x07.
        /// </summary>
        NotRunning = 0x00,
        Running = 0x01,
        Connected = 0x02,
        ReadyToWork = 0x04,
        // The states the connection status register reports (ModBusInstrumentConnectionStatusParam).
        OffConnect = Running,
        OffSession = Running | Connected,
        OnSession = Running | Connected | ReadyToWork,
    }
}

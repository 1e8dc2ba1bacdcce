/*
 * Log severity levels, plus the message, type and time of one entry returned by LogMessage.
 */
using System;

namespace Welnovel.Panel.Periphery.Common
{
    public enum PeripheryLogMessageType
    {
        Info,
        Error,
        Warning
    }

    public interface IPeripheryLogEntry
    {
        string Message { get; set; }
        PeripheryLogMessageType Type { get; set; }
        DateTime Time { get; set; }
    }
}

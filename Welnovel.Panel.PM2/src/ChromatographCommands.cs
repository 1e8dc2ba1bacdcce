/*
 * Command codes fall in three ranges: 0 to 10, 20 to 27, and the firmware-related 100, 101 and
 * 103. Values between those ranges, and 102, are undefined. No TypeConverter is applied here, so
 * unlike the error enums these print as plain member names.
 */
using Welnovel.Panel.PM2.Helpers;

namespace Welnovel.Panel.PM2
{
    public enum ChromatographCommands
    {
        ShowAnalytic = 0,
        SaveConfigurationProcessStart = 1,
        SaveConfigurationProcessStop = 2,
        ChromatographNotActive = 3,
        Start1 = 4,
        Start2 = 5,
        Stop1 = 6,
        Stop2 = 7,
        AlarmClock1 = 8,
        AlarmClock2 = 9,
        AstronomicalTimeAlarmClock = 10,
        StartSequence1 = 20,
        StartSequence2 = 21,
        StopSequence1 = 22,
        StopSequence2 = 23,
        CommandConfirmation = 24,
        CommandFirstConnection = 25,
        CommandRebooted = 26,
        CommandNeedReboot = 27,
        CommandAmpWaitingFirmware = 100,
        CommandAmpReceiveFirmwarePacket = 101,
        CommandAmpFirmwareControl = 103,
    }
}

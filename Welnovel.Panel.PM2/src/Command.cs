/*
 * Command codes run from 0 to 26 in sequence, plus 205 and 206. None is 0, the default.
 * Pm2Searcher sends SetTime (6) as its probe packet.
 */
namespace Welnovel.Panel.PM2
{
    public enum Command
    {
        None = 0,
        StopAnalysis = 1,
        StopSequence = 2,
        GetData = 3,
        Ignition = 4,
        DefaultIgnition = 5,
        SetTime = 6,
        StartAnalysis = 7,
        WriteCoeffs = 8,
        ResetChannels = 9,
        EraseFlash = 10,
        SaveConfig = 11,
        EraseEerom = 12,
        FormatFlash = 13,
        ReadFlash = 14,
        StopFlashReading = 15,
        FlashDeleteFile = 16,
        FindGasCoeff = 17,
        MatchParameters = 18,
        Activation = 19,
        ValveSwitch = 20,
        StartStop = 21,
        Disconnect = 22,
        SaveTemperatures = 23,
        ResetAmplifiers = 24,
        Reboot = 25,
        PacketRequest = 26,
        RequestAmpSpecData = 205,
        SwitchAmpToProgMode = 206,
    }
}

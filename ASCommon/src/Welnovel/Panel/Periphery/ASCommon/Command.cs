namespace Welnovel.Panel.Periphery.ASCommon
{
    /// <summary>
    /// Команды виртуальной машины автосамплера (коды те же, что у ClassicCompiler).
    /// </summary>
    public enum Command : byte
    {
        MoveCassete = 0x1,
        MoveCarretBySensors = 0x2,
        MoveCarretBySteps = 0x3,
        EnterProbe = 0x4,
        MovePiston = 0x5,
        WaitCondition = 0x6,
        Cycle = 0x8,
        GCStart = 0x9,
        GCStop = 0xa,
        Delay = 0xb,
        Valve = 0xc,
        Finish = 0xd,
        State = 0xe
    }
}

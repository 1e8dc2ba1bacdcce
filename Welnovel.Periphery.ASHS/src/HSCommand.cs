namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    /// Команды последовательности парофазного дозатора (HSElement.Command); HSConnection.Send
    /// переводит их в байт-код, Timer, WaitTimer и TimerStart (ожидание таймера) выполняются на стороне программы.
    /// </summary>
    public enum HSCommand
    {
        MoveToVial,
        MoveToIncubator,
        MoveToEvaporator,
        MoveVialToIncubator,
        MoveIncubatorToVial,
        MoveCarret,
        MovePiston,
        Valve,
        Temperature,
        Shaker,
        EnterProbe,
        Timer,
        WaitTimer,
        WorkflowInfo,
        CarretByDepth,
        MovePistonByVolume,
        MoveBarcode,
        MoveVialToSampler,
        EnterVial,
        ExitVial,
        TimerStart,
        MovePltAsp,
        MoveX
    }
}

namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    /// Стадия виалы в расписании (IHSVial.Stage).
    /// </summary>
    public enum HSVialStage
    {
        Unknown,
        Loaded,
        Started,
        StartFailed,
        Missed,
        Failure
    }
}

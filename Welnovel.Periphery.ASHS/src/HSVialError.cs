namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    /// Ошибки виалы (IHSVial.Error); NoError в AddError очищает список.
    /// </summary>
    public enum HSVialError
    {
        NoError,
        DeviceNotReady,
        StartFailed,
        SamplingFailed,
        MissVial,
        ErrLoad,
        ErrLoadTerm,
        ErrUnload,
        NotEnoughVolume,
        OutOfOffset,
        OutOfVolume,
        ImpossibleStartChromatograph,
        ERR_READY_FLAG,
        ERR_IINCUB_BUSY
    }
}

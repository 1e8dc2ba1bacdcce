namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    /// Код ошибки из кадра состояния (младшие 7 бит). Коды 1-6 фатальные, 20-46 ошибки движений
    /// и термостатов, как у AS3DU. Имя члена - ключ ресурса "HSError_" + имя.
    /// </summary>
    public enum HSError
    {
        NoError = 0,
        /// <summary>
        /// Ошибка сброшена
        /// </summary>
        NONE = NoError,
        FatalNeedle = 1,
        FatalCarrTop = 2,
        FatalTouch = 3,
        FatalAxisX = 4,
        FatalAxisY = 5,
        FatalMetod = 6,
        ErrASPos = 20,
        ErrVialUp = 21,
        ErrVialDown = 22,
        ErrWashAUp = 23,
        ErrWashADown = 24,
        ErrWasteUp = 25,
        ErrWasteDown = 26,
        ErrASIUp = 27,
        ErrASIDown = 28,
        ErrGHNotReady = 29,
        ErrTermUp = 30,
        ErrTermDown = 31,
        ErrTermProbeUp = 32,
        ErrTermProbeDown = 33,
        ErrSPMEUp = 34,
        ErrSPMEDown = 35,
        ErrShaker = 36,
        ErrOverHeatSyr = 37,
        ErrClosureSyr = 38,
        ErrFallSyr = 39,
        ErrOverHeatTerm = 40,
        ErrClosureTerm = 41,
        ErrFallTerm = 42,
        ErrArmUp = 43,
        ErrArmDown = 44,
        ErrSyrPosUp = 45,
        ErrSyrPosDown = 46,
        /// <summary>
        /// Код не определён
        /// </summary>
        Undefinded = 0x7F
    }
}

/*
 * Names the numeric error codes: 0 means no error, 1 to 6 carry the Fatal prefix, and 20 to 46
 * carry the Err prefix.
 */
namespace Welnovel.Periphery.AS3DU
{
    public enum AS3DUError
    { 
        NoError = 0,
        FatalNeedle = 1,
        FatalCarrTop = 2,
        FatalTouch = 3,
        FatalAxisX = 4,
        FatalAxisY = 5,
        FatalMetod = 6,
        /// <summary>
        /// Codes jump from 6 to 20, so a cast from 7 to 19 gives an enum value with no name, and
        /// ToString prints it as a number.
        /// </summary>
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
        // The state frame's 7-bit code that no error names.
        Undefinded = 0x7F,
        // The name of NoError in the headspace devices.
        NONE = NoError,
    }
}

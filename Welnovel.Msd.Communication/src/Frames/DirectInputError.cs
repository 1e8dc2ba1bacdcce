/*
 * Byte error codes. NoError and ErrorNothingIsConnected are aliases that share the values 0 and 2.
 */
namespace Welnovel.Msd.Communication.Frames
{
    public enum DirectInputError : byte
    {
        None = 0,
        NoMethod,
        OpenCircuit,
        ShortCircuit,
        NoError = None,
        ErrorNothingIsConnected = OpenCircuit,
    }
}

/*
 * Error kinds that key a ProgramElement's fallback sequences in Alt.
 */
namespace Welnovel.Periphery.SequencePlayer
{
    public enum SeqenceErrors
    {
        None,
        Unknown,
        VialAbsent,
        DeviceNotReady
    }
}

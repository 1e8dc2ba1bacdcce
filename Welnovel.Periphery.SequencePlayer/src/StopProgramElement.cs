/*
 * Queue item after which Player's worker sends nothing more and exits.
 */
namespace Welnovel.Periphery.SequencePlayer
{
    public class StopProgramElement : ResetProgramElement
    {
    }
}

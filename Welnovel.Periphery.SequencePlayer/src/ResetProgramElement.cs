/*
 * Data-free queue item; StopProgramElement derives from it.
 */
namespace Welnovel.Periphery.SequencePlayer
{
    public class ResetProgramElement : SeqObject
    {
        public override string ToString()
        {
            return "Reset";
        }
    }
}

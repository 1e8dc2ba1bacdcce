/*
 * Data-free queue item whose text is "Reset error".
 */
namespace Welnovel.Periphery.SequencePlayer
{
    public class ResetErrorElement : SeqObject
    {
        public override string ToString()
        {
            return "Reset error";
        }
    }
}

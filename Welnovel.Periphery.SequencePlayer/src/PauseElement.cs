/*
 * Queue item that Player doesn't send; reaching it pauses the worker instead.
 */
namespace Welnovel.Periphery.SequencePlayer
{
    public class PauseElement : SeqObject
    {
        public bool On { get; set; }

        public override string ToString()
        {
            return "Pause";
        }
    }
}

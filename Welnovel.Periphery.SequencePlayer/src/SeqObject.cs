/*
 * Empty base type of everything Player queues and sends.
 */
namespace Welnovel.Periphery.SequencePlayer
{
    public class SeqObject
    {
    }
}

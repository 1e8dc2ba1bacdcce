/*
 * Player states; None, the enum default, makes Play throw until Init has been called.
 */
namespace Welnovel.Periphery.SequencePlayer
{
    public enum PlayerState
    {
        None,
        Init,
        Play,
        Pause,
        Stop,
        Done
    }
}

/*
 * Holds the Work and Pause flags that Player's control methods set and its worker thread polls on
 * each loop pass.
 */
namespace Welnovel.Periphery.SequencePlayer
{
    internal class BackgroundObject
    {
        private bool _work;

        public bool Work { get { return _work; } set { _work = value; } }

        private bool _pause;

        public bool Pause { get { return _pause; } set { _pause = value; } }
    }
}

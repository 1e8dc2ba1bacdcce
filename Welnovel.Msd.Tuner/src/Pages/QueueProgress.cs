/*
 * Immutable snapshot of queue progress: the state, the item, the step number and the phase, all
 * fixed by the constructor.
 */
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Helpers;

namespace Welnovel.Msd.Tuner.Pages
{
    internal class QueueProgress
    {
        public QueueState State { get; private set; }

        public IQueueItem<QueueState> Item { get; private set; }

        public int Step { get; private set; }

        public QueueItemPhase Phase { get; private set; }

        public QueueProgress(QueueState state, IQueueItem<QueueState> item, int step, QueueItemPhase phase)
        {
            State = state;
            Item = item;
            Step = step;
            Phase = phase;
        }
    }
}

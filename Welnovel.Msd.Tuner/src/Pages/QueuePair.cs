/*
 * Holds a queue item together with its view model; both are set once in the constructor.
 */
using Welnovel.Msd.AutoTune;

namespace Welnovel.Msd.Tuner.Pages
{
    internal class QueuePair
    {
        public QueueItem QueueItem { get; private set; }

        public QueueViewModel QueueViewModel { get; private set; }

        public QueuePair(QueueItem queueItem, QueueViewModel queueViewModel)
        {
            QueueItem = queueItem;
            this.QueueViewModel = queueViewModel;
        }
    }
}

/*
 * Shows a queue page. It listens for navigation messages and passes any string in ExtraData to its
 * view model as the queue name.
 */
using System.Windows.Navigation;
using Welnovel.Msd.Tuner.Helpers;

namespace Welnovel.Msd.Tuner.Pages
{
    public partial class QueuePage : ISubscriber<NavigationEventArgs>
    {
        public QueuePage()
        {
            this.InitializeComponent();
            // The subscription starts before DataContext is set, and this is why the handler
            // checks for a missing view model.
            MessageAggregator.Subscribe<NavigationEventArgs>(this, null);
            this.DataContext = new QueuePageViewModel();
        }

        void ISubscriber<NavigationEventArgs>.HandleMessage(NavigationEventArgs args, object topic)
        {
            QueuePageViewModel dataContext = this.DataContext as QueuePageViewModel;
            if (dataContext == null)
                return;
            // Extra data that is not a string sets QueueName to null.
            dataContext.QueueName = args.ExtraData as string;
        }
    }
}

/*
 * Holds one shared, bindable list of connection parameters; assigning a new list to Source raises
 * a change notification, while edits inside the list are reported by the list itself.
 */
using System.Collections.ObjectModel;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.Helpers
{
    public class DirectConnectionsSource : NotifyPropertyChanged
    {
        private static readonly DirectConnectionsSource _instance = new DirectConnectionsSource();
        private ObservableCollection<ConnectionParameters> _source;

        public static DirectConnectionsSource Instance
        {
            get { return _instance; }
        }

        public ObservableCollection<ConnectionParameters> Source
        {
            get { return _source; }
            set { SetProperty(ref _source, value); }
        }
    }
}

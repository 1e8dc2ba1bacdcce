using System.ComponentModel;
using Welnovel.Analytic31.DataAccesHub;
using Welnovel.Analytic31.ViewModel;

namespace Welnovel.Analytic31.Classes
{
    /// <summary>
    /// The program's views: one Analytic31View over the default data store (DataHub), made when the
    /// main window first asks for it.
    /// </summary>
    public static class Analytic31
    {
        private static ViewManager _viewManager;

        public static ViewManager ViewManager
        {
            get { return _viewManager ?? (_viewManager = new ViewManager()); }
        }
    }

    /// <summary>
    /// Holds the active view; the main window binds its title to ActiveView's properties through it.
    /// </summary>
    public class ViewManager : INotifyPropertyChanged
    {
        private Analytic31View _activeView;

        public Analytic31View ActiveView
        {
            get
            {
                if (_activeView == null)
                {
                    _activeView = new Analytic31View(DataHub.CreateDefaultStore());
                    OnPropertyChanged("ActiveView");
                }
                return _activeView;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Lazily created, process-wide singleton holding two observable values, IsBusy and
 * CurrentScheduler. Setting either one goes through SetProperty to raise change notifications.
 */
namespace Welnovel.Panel.Common.Helpers
{
    public class SchedulerFlags : NotifyPropertyChanged
    {
        private static SchedulerFlags _instance;

        private bool _isBusy;
        private object _currentScheduler;

        public static SchedulerFlags Instance
        {
            get { return _instance ?? (_instance = new SchedulerFlags()); }
        }

        private SchedulerFlags()
        {
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, IsBusyPropertyName); }
        }

        public object CurrentScheduler
        {
            get { return _currentScheduler; }
            set { SetProperty(ref _currentScheduler, value, CurrentSchedulerPropertyName); }
        }


        /// <summary>
        /// These are public fields, so each setter notifies with whatever name the field holds at
        /// that moment.
        /// </summary>
        public string IsBusyPropertyName = "IsBusy";
        public string CurrentSchedulerPropertyName = "CurrentScheduler";
    }
}

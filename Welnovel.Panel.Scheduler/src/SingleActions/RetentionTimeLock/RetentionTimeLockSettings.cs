/*
 * Holds the inlet number whose pressure the retention time lock action scales, and raises change
 * notifications.
 */
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.SingleActions.RetentionTimeLock
{
    public class RetentionTimeLockSettings : NotifyPropertyChanged
    {
        public const string InletPropertyName = "Inlet";

        private int _inlet = 1;

        public int Inlet
        {
            get { return _inlet; }
            // Values below 1 are stored as 1, so 0 or -3 become inlet 1.
            set { SetProperty(ref _inlet, System.Math.Max(1, value), () => Inlet); }
        }
    }
}

/*
 * Lazily created shared instance holding the runtime ReadOnly flag. Its setter notifies listeners
 * through OnPropertyChanged on every assignment.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public class RunTimeSettings : BasePropertyChanged
    {
        private static RunTimeSettings _instance;

        private bool _readOnly;

        public static RunTimeSettings Instance => _instance ?? (_instance = new RunTimeSettings());

        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                OnPropertyChanged("ReadOnly");
            }
        }
    }
}

/*
 * Holds one process-wide TestMode flag with change notification. Instance creates the single
 * ASDebug on first access, and TestModeStatic forwards to it, so static callers and data bindings
 * read and write the same value.
 */
using System.ComponentModel;

namespace Welnovel.Panel.Periphery.ASCommon
{
    public class ASDebug : INotifyPropertyChanged
    {
        private static ASDebug _instance;
        private bool _testMode;
        public static ASDebug Instance
        {
            get
            {
                return _instance ?? (_instance = new ASDebug());
            }
        }

        public static bool TestModeStatic
        {
            get { return Instance.TestMode; }
            set { Instance.TestMode = value; }
        }

        public bool TestMode
        {
            get { return _testMode; }
            set
            {
                _testMode = value;
                // The event is raised on every set, even when the value has not changed.
                OnPropertyChanged("TestMode");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        [Localizable(false)]
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }
    }
}

/*
 * Holds two diagnostics settings with change notification: a flag for saving diagnostic threads,
 * on by default, and a retention period of seven days by default.
 */
using System;
using Welnovel.Panel.Common.Helpers;


namespace Welnovel.Panel.Profile
{
    [Serializable]
    public class Diagnostics : NotifyPropertyChanged
    {
        private bool _isAutoDiagnostic = true;

        public bool SaveDiagnosticThread
        {
            get { return _isAutoDiagnostic; }
            set { SetProperty(ref _isAutoDiagnostic, value, ()=>SaveDiagnosticThread); }
        }

        
        private int _storeDays = 7;

        public int StoreDays
        {
            get { return _storeDays; }
            set { SetProperty(ref _storeDays, value, ()=>StoreDays); }
        }

        
    }
}

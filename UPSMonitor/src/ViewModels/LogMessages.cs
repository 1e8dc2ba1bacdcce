/*
 * Keeps at most ten timestamped messages; each Add beyond ten drops the oldest entry.
 */
using System;
using System.Collections.ObjectModel;

namespace UPSMonitor.ViewModels
{
    internal class LogMessages : ObservableCollection<string>
    {
        public LogMessages() { }
        public void Add(string msg)
        {
            base.Add(string.Format("{0:HH-mm-ss.fff}: {1}", DateTime.Now, msg));
            if (Count > 10) RemoveAt(0);
        }
    }
}

/*
 * Journal of changes that folds consecutive operations on the same object into one entry.
 */
using System;
using System.Runtime.Serialization;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Записи журнала</summary>
    [Serializable]
    [DataContract]
    public class LogEntries : Items<LogEntry>
    {
        [NonSerialized]
        private object _last;

        /// <summary>Добавить операцию в журнал</summary>
        public LogEntry Add(object obj, string name, LogOperation operation)
        {
            if (operation == LogOperation.Delete) obj = null;
            LogEntry entry;
            // When obj is the same non-null reference as in the previous call, the last entry is
            // reused and this call's name and operation are ignored. Delete nulls obj, so both the
            // Delete call and the call after it start new entries.
            if (_last == obj && _last != null && Count > 0)            
                entry = this[Count - 1];
            else
                Add(entry = new LogEntry() { Name = name, Operation = operation });
            _last = obj;
            return entry;
        }
    }
}

/*
 * Stores validation messages per property and message template, reports them through
 * IDataErrorInfo, and raises IsValid and Error changes whenever SetError alters the stored set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Chromatogram.Model.Helpers
{
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        private const string Separator = ".";

        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// Returns true only when the stored errors changed: a new or reworded message, a removed
        /// entry, or clearing a non-empty set; an empty property with a false condition clears
        /// everything.
        /// </summary>
        internal bool SetError(bool condition, string property, string message, params object[] args)
        {
            var clearAll = string.IsNullOrEmpty(property);
            // Keying on the unformatted template lets one property hold several messages, e.g.
            // "Name" with "Too long {0}" and argument 5 stores key "Name.Too long {0}" with text
            // "Too long 5".
            property += Separator + message;
            message = string.Format(message, args);

            var result = true;

            if (condition && !string.IsNullOrEmpty(message))
            {
                string oldMessage;
                if (_errors.TryGetValue(property, out oldMessage)) result = oldMessage != message;
                _errors[property] = message;
            }
            else if (!clearAll)
                result = _errors.Remove(property);
            else
            {
                result = _errors.Count > 0;
                _errors.Clear();
            }

            if (result)
                RaisePropertyChanged(nameof(IsValid), nameof(Error));

            return result;
        }

        public bool IsValid { get { return _errors.Count == 0; } }

        string IDataErrorInfo.this[string property] { get { return string.Join(Environment.NewLine, _errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value)); } }

        public string Error { get { return string.Join(Environment.NewLine, _errors.Select(e => e.Value)); } }
    }
}

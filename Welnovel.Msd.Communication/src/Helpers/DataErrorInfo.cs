/*
 * Keeps validation messages keyed by property and message template and exposes them through
 * IDataErrorInfo for data binding. Derived classes call SetError after each check. It adds,
 * updates or removes one entry and raises IsValid and Error notifications only when the set
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Msd.Communication.Helpers
{
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Each key is the property name, the separator, then the unformatted message template, so
        /// one property can hold several distinct messages at once.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        private const string Separator = ".";

        /// <summary>
        /// A true condition with a non-empty formatted message stores it. Otherwise a named
        /// property loses its entry for this template, and an empty property name clears every
        /// entry. Example: SetError(v &lt; 0, "Speed", "Below {0}", 0) stores key "Speed.Below {0}"
        /// with text "Below 0". The message is formatted before the condition is checked, so args
        /// must fit the template either way. Returns whether anything changed.
        /// </summary>
        internal bool SetError(bool condition, string property, string message, params object[] args)
        {
            var clearAll = string.IsNullOrEmpty(property);
            property += Separator + message;
            message = string.Format(message, args);
            var changed = true;            
            if (condition && !string.IsNullOrEmpty(message))
            {
                string value;
                if (_errors.TryGetValue(property, out value))
                {
                    changed = value != message;
                }
                _errors[property] = message;
            }
            else if (!clearAll)
            {
                changed = _errors.Remove(property);
            }
            else
            {
                changed = _errors.Count > 0;
                _errors.Clear();
            }
            if (changed)
            {
                RaisePropertyChanged("IsValid", "Error");
            }
            return changed;
        }

        public bool IsValid
        {
            get { return _errors.Count == 0; }
        }

        string IDataErrorInfo.this[string property]
        {
            // Keys are matched by the property name plus separator as a prefix, so "Speed" does
            // not pick up entries of "SpeedLimit".
            get { return string.Join(Environment.NewLine, _errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value)); }
        }

        public string Error
        {
            get { return string.Join(Environment.NewLine, _errors.Select(e => e.Value)); }
        }        
    }
}

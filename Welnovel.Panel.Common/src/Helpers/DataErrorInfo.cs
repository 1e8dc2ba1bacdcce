/*
 * Keeps validation messages for IDataErrorInfo. Derived classes call SetError once per rule,
 * passing whether that rule fails, and the indexer and Error read the stored texts back, joined by
 * newlines. Each change raises IsValid and Error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        private const string Separator = ".";
        /// <summary>
        /// The key is the property name, a dot and the unformatted message template, and the value
        /// is the formatted text, so one property can hold several messages.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        protected bool SetError(bool condition, string property, string message, params object[] args)
        {
            var clearAll = string.IsNullOrEmpty(property);
            // The key is built before formatting. SetError(true, "Age", "Must be {0}", 5) followed
            // by the same call with 7 overwrites key "Age.Must be {0}", and a false call removes
            // it whatever the args are.
            property = property + Separator + message;
            message = string.Format(message, args);
            var hasChanges = true;
            if (condition && !string.IsNullOrEmpty(message))
            {
                string old;
                if (_errors.TryGetValue(property, out old))
                {
                    hasChanges = old != message;
                }
                _errors[property] = message;
            }
            else if (!clearAll)
            {
                hasChanges = _errors.Remove(property);
            }
            else
            {
                // An empty property with a false condition clears every error of every property.
                hasChanges = _errors.Count > 0;
                _errors.Clear();
            }

            if (hasChanges)
            {
                RaisePropertyChanged("IsValid", "Error");
            }
            return hasChanges;
        }

        public bool IsValid
        {
            get { return _errors.Count == 0; }
        }        

        string IDataErrorInfo.this[string property]
        {
            get
            {
                return string.Join(Environment.NewLine, _errors.ToArray()
                    .Where(e => e.Key.StartsWith(property + Separator))
                    .Select(e => e.Value));
            }
        }

        public string Error
        {
            get { return string.Join(Environment.NewLine, _errors.Select(e => e.Value)); }
        }
    }
}

/*
 * Keeps validation messages per property for binding through IDataErrorInfo. Change notices for
 * IsValid and Error are raised only when the stored set of messages really changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.ModBus.Slave.Helpers
{
    [Serializable]
    public abstract class DataErrorInfo : 
        ModBusNotifyPropertyChanged, IDataErrorInfo
    {
        const string Separator = ".";

        private readonly Dictionary<string, string> _errors =
            new Dictionary<string, string>();

        internal bool SetError(bool condition, string property, string message, params object[] args)
        {
            var clearAll = string.IsNullOrEmpty(property);
            // The key is the property plus the raw message template, so one property can hold
            // several different messages, and the indexer finds them all by the property prefix.
            property = property + Separator + message;
            // Formatting happens after the key is built, so the same template with new arguments
            // replaces the old entry. It counts as modified only if the resulting text differs.
            message = string.Format(message, args);
            var modified = true;
            // A true condition with a non-empty text stores the message. Otherwise only this
            // property's entry for this template is removed, unless the property is empty.
            if (condition && !string.IsNullOrEmpty(message))
            {
                string oldMessage;
                if (_errors.TryGetValue(property, out oldMessage))
                    modified = oldMessage != message;
                _errors[property] = message;
            }
            else if (!clearAll)
                modified = _errors.Remove(property);
            else
            {
                // Reached only when the property is empty. This clears every error.
                modified = _errors.Count > 0;
                _errors.Clear();
            }

            // The return value tells the caller whether anything changed.
            if (modified)
                RaisePropertyChanged(new[] { "IsValid", "Error" });
            return modified;
        }

        public bool IsValid => _errors.Count == 0;

        /// <summary>
        /// Joins every message stored under this property with newlines, and yields an empty string
        /// when there are none.
        /// </summary>
        string IDataErrorInfo.this[string property] => string.Join(Environment.NewLine,
            _errors.Where(e => e.Key.StartsWith(property + Separator))
                   .Select(e => e.Value));

        public string Error => string.Join(Environment.NewLine,
            _errors.Select(e => e.Value));
    }
}

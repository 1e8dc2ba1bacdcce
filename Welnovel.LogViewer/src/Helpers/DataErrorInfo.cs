/*
 * Keeps validation errors for a bindable model and serves them through IDataErrorInfo. Derived
 * classes call SetError to add or drop a message. Whenever the stored set actually changes,
 * IsValid and Error are announced so bound views re-read them. The indexer gives one property's
 * messages joined by newlines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.LogViewer.Helpers
{
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        private const string Separator = ".";
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        internal bool SetError(bool condition, string property, string message, params object[] args)
        {
            // Read before the separator is appended, since the key is never empty afterwards.
            var clearAll = string.IsNullOrEmpty(property);
            // Errors are keyed "Property.messageFormat", so one property can hold several distinct
            // messages; the key uses the unformatted text.
            property += Separator + message;
            // The message is a composite format string, so literal braces must be doubled even
            // when no arguments are passed.
            message = string.Format(message, args);
            var hasErrorsChanged = true;
            if (condition && !string.IsNullOrEmpty(message))
            {
                string oldMessage;
                // Re-setting an error with the same formatted text counts as no change.
                if (this._errors.TryGetValue(property, out oldMessage)) hasErrorsChanged = oldMessage != message;
                this._errors[property] = message;
            }
            else if (!clearAll)
            {
                // Remove returns false for an unknown key, so clearing an absent error raises
                // nothing.
                hasErrorsChanged = this._errors.Remove(property);
            }
            else
            {
                // Clearing happens only when the condition is false or the text is empty, so
                // SetError(false, null, "") empties everything.
                hasErrorsChanged = this._errors.Count > 0;
                this._errors.Clear();
            }

            if (hasErrorsChanged) this.RaisePropertyChanged("IsValid", "Error");

            return hasErrorsChanged;
        }

        public bool IsValid
        {
            get
            {
                return this._errors.Count == 0;
            }
        }


        string IDataErrorInfo.this[string property]
        {
            get
            {
                // The prefix with separator stops "Name" from matching keys of "NameX".
                return string.Join(Environment.NewLine, this._errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value));
            }
        }

        public string Error
        {
            get
            {
                return string.Join(Environment.NewLine, this._errors.Select(e => e.Value));
            }
        }
    }
}

/*
 * Base class that keeps validation errors in a dictionary keyed by property name plus message
 * template. It exposes them through IDataErrorInfo and raises IsValid and Error change
 * notifications whenever SetError changes the set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.AnalogTransmitter.Helpers
{
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        private readonly Dictionary<String, String> _errors = new Dictionary<string, string>();

        private const String Separator = ".";

        internal Boolean SetError(Boolean condition, String property, String message, params Object[] args)
        {
            var clearAll = String.IsNullOrEmpty(property);
            // The key uses the unformatted template, so one property can hold several errors, and
            // a later call with different args updates the same entry. Example: SetError(v < 0,
            // "Value", "Must be at least {0}", 0) stores the key "Value.Must be at least {0}" with
            // the text "Must be at least 0".
            property = property + Separator + message;
            message = String.Format(message, args);
            var res = true;
            if (condition && !String.IsNullOrEmpty(message))
            {
                String oldError;
                if (_errors.TryGetValue(property, out oldError))
                {
                    // Returns false, and so raises nothing, when the same text is already stored.
                    res = oldError != message;
                }
                _errors[property] = message;
            }
            else
            {
                if (!clearAll)
                {
                    res = _errors.Remove(property);
                }
                else
                { // Property "" and empty
                    // A null or empty property, combined with a false condition or an empty
                    // message, removes every error; it reports a change only if any errors
                    // existed.
                    res = _errors.Count > 0;
                    _errors.Clear();
                }
            }
            if (res)
            {
                RaisePropertyChanged("IsValid", "Error");
            }

            return res;
        }

        public bool IsValid
        {
            get { return _errors.Count == 0; }
        }

        String IDataErrorInfo.this[String property]
        {
            get
            {
                // Matches keys that start with the property and the separator, so "Value" collects
                // "Value.*" entries but not "Values.*"; no match yields an empty string.
                return String.Join(Environment.NewLine, _errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value));
            }
        }
        
        public String Error
        {
            get { return String.Join(Environment.NewLine, _errors.Select(e => e.Value)); }
        }
    }
}

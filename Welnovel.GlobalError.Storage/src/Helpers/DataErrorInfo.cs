/*
 * Base for objects that report validation errors through IDataErrorInfo, holding one formatted
 * message under each key made of a property and a message template. SetError adds, replaces or
 * removes an entry and notifies IsValid and Error when the set of errors changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.GlobalError.Storage.Helpers
{
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        private const string Separator = ".";
        private readonly Dictionary<String, String> _errors = new Dictionary<string, string>();

        protected bool SetError(bool condition, string property, string message, params object[] args)
        {
            var clearAll = string.IsNullOrEmpty(property);
            // The key uses the unformatted template, so SetError(true, "Name", "Too long {0}", 5)
            // stores key "Name.Too long {0}" with text "Too long 5", and a later call with other
            // arguments replaces the text.
            property = property + Separator + message;
            message = string.Format(message, args);
            bool result = true;
            if (condition && !string.IsNullOrEmpty(message))
            {
                string text;
                if (_errors.TryGetValue(property, out text)) result = text != message;
                _errors[property] = message;
            }
            else if (!clearAll) result = _errors.Remove(property);
            else
            {
                // This branch is reached when the condition is false or the message is empty and
                // the property is null or empty, and it drops every error.
                result = _errors.Count > 0;
                _errors.Clear();
            }
            if (result) RaisePropertyChanged("IsValid", "Error");
            return result;
        }

        public bool IsValid
        {
            get { return _errors.Count == 0; }
        }

        string IDataErrorInfo.this[string property]
        {
            get
            {
                return String.Join(Environment.NewLine,
                    _errors.ToArray().Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value));
            }
        }

        public string Error
        {
            get { return String.Join(Environment.NewLine, _errors.Select(e => e.Value)); }
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Panel.Peripheral.Common.Helpers
{
    /// <summary>
    /// Provides implementation for IDataErrorInfo
    /// </summary>
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        private const string Separator = ".";

        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// Set error information.
        /// </summary>
        /// <param name="condition">Condition, for which error is detected.</param>
        /// <param name="property">The property name, for which error detected.</param>
        /// <param name="message">The error message format.</param>
        /// <param name="args">The list of arguments for message format.</param>
        /// <returns>Does error change.</returns>
        public bool SetError(bool condition, string property, string message, params object[] args)
        {
            var clearAll = string.IsNullOrEmpty(property);
            property += Separator + message;
            message = string.Format(message, args);

            var changed = true;

            if (condition && !string.IsNullOrEmpty(message))
            {
                string oldMessage;
                if (_errors.TryGetValue(property, out oldMessage))
                {
                    changed = oldMessage != message;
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

        string IDataErrorInfo.this[string property]
        {
            get { return string.Join(Environment.NewLine, _errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value)); }
        }

        /// <summary>
        /// Get error message.
        /// </summary>
        public string Error
        {
            get { return string.Join(Environment.NewLine, _errors.Select(e => e.Value)); }
        }


        /// <summary>
        /// The entity is valid.
        /// </summary>
        public bool IsValid
        {
            get { return _errors.Count == 0; }
        }
    }
}

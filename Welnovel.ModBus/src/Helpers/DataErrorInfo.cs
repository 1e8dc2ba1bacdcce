/*
 * Tracks validation errors per property for IDataErrorInfo binding. Derived classes call SetError,
 * the indexer returns one property's messages, Error joins all of them, and any change raises
 * IsValid and Error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.ModBus.Helpers
{
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        private const string Separator = ".";
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// Keys use the unformatted template, so SetError(x &gt; 10, "Port", "Value {0} too big",
        /// x) called again with a new x replaces the text rather than adding a second entry, and
        /// returns true only when the text differs. Format items need matching args or
        /// string.Format throws. A false condition or empty text removes that key; with a null or
        /// empty property it clears every error instead.
        /// </summary>
        protected bool SetError(bool condition, string property, string message, params object[] args)
        {
            var key = property + Separator + message;
            message = string.Format(message, args);
            var propertyChanged = true;
            if (condition && !string.IsNullOrEmpty(message))
            { // добавляем ошибку, если её в таком виде нет
                string oldMessage;
                if (_errors.TryGetValue(key, out oldMessage))
                    propertyChanged = oldMessage != message;
                _errors[key] = message;
            }
            else if (!string.IsNullOrEmpty(property))
                propertyChanged = _errors.Remove(key);
            else
            {
                propertyChanged = _errors.Count > 0;
                _errors.Clear();
            }
            if (propertyChanged)
                RaisePropertyChanged("IsValid", "Error");
            return propertyChanged;
        }



        public bool IsValid
        {
            get { return _errors.Count == 0; }
        }

        string IDataErrorInfo.this[string property]
        {
            get
            {
                return string.Join(Environment.NewLine,
                                   _errors
                                       .ToArray()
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

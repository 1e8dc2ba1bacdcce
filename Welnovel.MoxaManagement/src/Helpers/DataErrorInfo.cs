/*
 * Keeps validation errors for a change-notifying object and exposes them through IDataErrorInfo.
 * SetError stores or removes messages and raises IsValid and Error changes only when the stored
 * set changes. The indexer and Error join the matching messages with newlines.
 */
namespace Welnovel.MoxaManagement.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// INotifyPropertyChanged implementation with validation.
    /// </summary>
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        private const string Separator = ".";

        /// <summary>
        /// Keys are property + "." + the unformatted template and values are the formatted text, so
        /// one property can hold several distinct messages.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// Returns true when the stored set changed. Example: SetError(true, "Port", "Value {0} too
        /// large", 5) stores "Value 5 too large" under "Port.Value {0} too large" and returns true,
        /// and the same call again returns false. With condition false the key is removed, and an
        /// empty property clears every error.
        /// </summary>
        internal bool SetError(bool condition, string property, string message, params object[] args)
        {
            var clearAll = string.IsNullOrEmpty(property);
            property = property + Separator + message;
            message = string.Format(message, args);
            var result = true;
            // An empty formatted message counts as no error and takes the removal path.
            if (condition && !string.IsNullOrEmpty(message))
            {
                string errorMessage;
                if (_errors.TryGetValue(property, out errorMessage))
                    result = errorMessage != message;
                _errors[property] = message;
            }
            else
                if (!clearAll)
                    result = _errors.Remove(property);
                else
                {
                    result = _errors.Count > 0;
                    _errors.Clear();
                }
            if (result)
                RaisePropertyChanged("IsValid", "Error");
            return result;
        }

        public bool IsValid
        {
            get { return _errors.Count == 0; }
        }

        /// <summary>
        /// Имеет целью только информировать пользователя, 
        /// таким образом, возможен только режим binding.OneWay.
        /// </summary>
        string IDataErrorInfo.this[string property]
        {
            get { return string.Join(Environment.NewLine, _errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value)); }
        }

        public string Error
        {
            get { return string.Join(Environment.NewLine, _errors.Select(e => e.Value)); }
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Chromatogram.Project.Helpers
{
    /// <summary>
    /// Implementation of <see cref="IDataErrorInfo"/> contract.
    /// </summary>
    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        const string Separator = ".";
        readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        /// <summary>
        /// Sets error message for the specified property.
        /// </summary>
        /// <param name="condition">When <c>false</c> the error is removed.</param>
        /// <param name="property">Source property of validation error or <c>null/empty</c> if all properties are validating</param>
        /// <param name="message">Validation error message</param>
        /// <param name="args">Message arguments</param>
        internal bool SetError(bool condition, string property, string message, params object[] args)
        {
            // The key combines property and unformatted message, so one property can hold several
            // distinct errors, e.g. "Name.{0} is required".
            property += Separator + message;
            message = string.Format(message, args);
            bool ret = true;
            if (condition && !string.IsNullOrEmpty(message))
            {
                string existing;
                if (_errors.TryGetValue(property, out existing))
                    ret = existing != message;
                _errors[property] = message;
            }
            else if (!property.StartsWith(Separator, StringComparison.Ordinal))
                ret = _errors.Remove(property);
            else
            {
                ret = _errors.Count > 0;
                _errors.Clear();
            }
            if (ret)
                RaisePropertyChanged("IsValid", "Error");
            return ret;
        }
        /// <summary>
        /// Returns <c>true</c> if there is no validation error.
        /// </summary>
        public bool IsValid { get { return _errors.Count == 0; } }
        /// <summary>
        /// Matches keys by the property prefix plus separator, so "Name" does not match errors of
        /// "NameX".
        /// </summary>
        string IDataErrorInfo.this[string property] { get { return string.Join(Environment.NewLine, _errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value)); } }
        /// <summary>
        /// Concatenation of all validation errors into single string delimited by <see cref="Environment.NewLine"/>
        /// </summary>
        public string Error { get { return string.Join(Environment.NewLine, _errors.Select(e => e.Value)); } }
    }
}

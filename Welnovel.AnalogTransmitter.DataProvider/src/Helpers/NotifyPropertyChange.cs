/*
 * Supplies change-notification and validation bases for settings objects.
 * PropertyChangedEventArgsEx adds old and new values to a change event, and PropertyExtension
 * raises events on a handler, where a null or empty name means every property changed.
 * NotifyPropertyChanged's SetProperty stores a value and reports it unless BeginInit has paused
 * reporting; EndInit then sends one all-properties event carrying the values given to BeginInit
 * and EndInit. DataErrorInfo keeps error texts keyed by property and message template, exposes
 * them through IDataErrorInfo, and reports IsValid and Error whenever the error set really
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Welnovel.AnalogTransmitter.DataProvider.Helpers
{
    /// <summary>
    /// Subscribers can cast the event args to this type to read the value before and after a change
    /// made through SetProperty or EndInit.
    /// </summary>
    public class PropertyChangedEventArgsEx : PropertyChangedEventArgs
    {
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
        public PropertyChangedEventArgsEx(string property, object oldValue, object newValue) : base(property)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    public static class PropertyExtension
    {
        // --- Public extension methods ---
        
        public static bool IsAllProperties(this PropertyChangedEventArgs args)
        {
            // An empty or null name is the convention for a change to every property of the
            // sender.
            return string.IsNullOrEmpty(args.PropertyName);
        }
        
        // --- Internal extension methods ---

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private static void CheckProperty(this object obj, string property)
        {
            // "Item[]" is the name used for indexer changes, so it and the all-properties name
            // skip the lookup.
            if (string.IsNullOrEmpty(property) || property == "Item[]") return;
            // TypeDescriptor finds only real properties of the object, so a misspelled name throws
            // in debug builds.
            if (TypeDescriptor.GetProperties(obj)[property] == null)
                throw new ArgumentException(string.Format("Invalid property name {0} of {1}", property, obj));
        }

        internal static void RaiseEx(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, object oldValue, object newValue, string property = null)
        {
            if (handler == null) return;

            // With no property name this reports an all-properties change that still carries both
            // values; EndInit uses it that way.
            handler(sender, new PropertyChangedEventArgsEx(property, oldValue, newValue));
        }

        public static void Raise(this PropertyChangedEventHandler handler, INotifyPropertyChanged sender, params string[] properties)
        {
            if (handler == null) return;

            //Если не передали свойства, то генерим событие хотя-бы для одного null'a
            if (properties == null) properties = new string[] { null };
            else if(properties.Length == 0) properties = new string[] { null };

            // One event is raised per name, in the order given.
            foreach (string property in properties)
            {
                handler(sender, new PropertyChangedEventArgs(property));
            }
        }
    }

    [Serializable]
    [XmlType(TypeName = "TransmitterNotifyPropertyChanged")]
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
    {
        // --- Fields ---

        [NonSerialized]
        private bool _isInitInProgress;
        [NonSerialized]
        private object _initOldValue;

        // --- Events ---

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        // --- Raise methods ---

        protected void RaisePropertyChanged(params string[] properties)
        {
            PropertyChanged.Raise(this, properties);
        }

        // --- Set methods ---

        protected bool SetProperty<T>(ref T value, T newValue,
            [System.Runtime.CompilerServices.CallerMemberName] string property = null, params string[] properties)
        {
            // object.Equals copes with nulls; an equal value leaves the field alone, raises
            // nothing and returns false.
            if (Equals(value, newValue)) return false;

            T oldValue = value;
            value = newValue;

            // During initialization the field is still updated, but events wait for EndInit to
            // report them all at once.
            if (!_isInitInProgress)
            {
                // The named property's event carries both values; the extra dependent names follow
                // as plain events, so SetProperty(ref _x, 5, "X", "Total") raises X (old, 5) and
                // then Total.
                PropertyChanged.RaiseEx(this, oldValue, newValue, property);
                if (properties != null && properties.Length > 0) RaisePropertyChanged(properties);
            }

            return true;
        }

        /// <summary>
        /// The same with the property named by a lambda (() => Name).
        /// </summary>
        protected bool SetProperty<T>(ref T value, T newValue, System.Linq.Expressions.Expression<Func<object>> property)
        {
            // A lambda like () => Count whose property is a value type is wrapped in a boxing
            // conversion to fit Func<object>, so that wrapper is stripped to reach the member.
            var body = property.Body as System.Linq.Expressions.UnaryExpression;
            var member = (System.Linq.Expressions.MemberExpression)(body != null ? body.Operand : property.Body);
            return SetProperty(ref value, newValue, member.Member.Name);
        }

        public void BeginInit(object oldValue = null)
        {
            // A nested BeginInit is not counted; the first EndInit resumes reporting and
            // overwrites the stored old value.
            _isInitInProgress = true;
            _initOldValue = oldValue;
        }

        public void EndInit(object newValue = null)
        {
            _isInitInProgress = false;
            // EndInit always raises one all-properties event, even when no property changed during
            // initialization.
            PropertyChanged.RaiseEx(this, _initOldValue, newValue);
        }

        void ISupportInitialize.BeginInit()
        {
            // The interface versions pass no values, so their closing event carries nulls.
            BeginInit();
        }

        void ISupportInitialize.EndInit()
        {
            EndInit();
        }
    }

    [Serializable]
    public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
    {
        // --- Fields ---

        private const string Separator = ".";

        /// <summary>
        /// Keys are the property name, a dot and the unformatted message template, so one property
        /// can hold several errors, one per template.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        // --- Methods ---

        internal bool SetError(bool condition, string property, string message, params object[] args)
        {
            // An empty property name lets a cleared condition wipe every error.
            var clearAll = string.IsNullOrEmpty(property);
            // The key is built before formatting, so "Rate" with template "{0} too high" always
            // maps to "Rate.{0} too high" whatever the arguments.
            property = property + Separator + message;
            message = string.Format(message, args);

            bool result = true;
            // Storing an error reports a change only when the entry is new or its formatted text
            // differs.
            if (condition && !string.IsNullOrEmpty(message))
            {
                string error;
                if (_errors.TryGetValue(property, out error)) result = error != message;
                _errors[property] = message;
            }
            else if (!clearAll)
            {
                // Clearing removes only this template's entry and reports a change only if one
                // existed.
                result = _errors.Remove(property);
            }
            else
            {
                // With no property name, a cleared condition empties the whole dictionary and
                // reports a change only if it held anything.
                result = _errors.Count > 0;
                _errors.Clear();
            }
            
            // Only real changes notify, so repeated identical checks raise no events.
            if (result) RaisePropertyChanged("IsValid", "Error");
            return result;
        }

        // --- Public properties ---

        public bool IsValid
        {
            get { return _errors.Count == 0; }
        }

        string IDataErrorInfo.this[string property]
        {
            // Matching on the name plus a dot keeps "Rate" from picking up "RateMax" errors; with
            // no match the result is an empty string.
            get { return string.Join(Environment.NewLine, _errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value)); }
        }

        public string Error
        {
            // Every stored message, joined by newlines.
            get { return string.Join(Environment.NewLine, _errors.Select(e => e.Value)); }
        }
    }
}

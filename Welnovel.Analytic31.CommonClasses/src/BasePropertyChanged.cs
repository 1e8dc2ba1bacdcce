/*
 * Base for model objects that raise PropertyChanged notifications and write log entries tagged
 * with the object. Setters call SetProperty, which assigns the backing field only when the value
 * differs and then goes through OnPropertyChanged. Every raise path checks
 * BlockPropertyChangedEvent first, so setting it to true silences notifications while assignments
 * still happen. The log helpers forward to StaticLog, and LogCollapsed keeps the last group name
 * per instance to mark where a run of grouped messages begins.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    [Serializable]
    [DataContract]
    public class BasePropertyChanged : INotifyPropertyChanged
    {
        /// <summary>
        /// Last group passed to LogCollapsed. It is null until the first call, so the first call
        /// always opens a group.
        /// </summary>
        string prevGroup;
        #region INotifyPropertyChanged Members

        bool _blockPropertyChangedEvent;

        [Browsable(false)]
        public bool BlockPropertyChangedEvent
        {
            get { return _blockPropertyChangedEvent; }
            set { _blockPropertyChangedEvent = value; }
        }

        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of binary serialization of the
        /// object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(String propertyName)
        {
            if (BlockPropertyChangedEvent)
                return;
            // Copying the delegate to a local means a handler removed on another thread between
            // the check and the call cannot turn it null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        [Localizable(false)]
        protected void OnMultiplePropertyChanged(params string[] args)
        {
            if (BlockPropertyChangedEvent)
                return;
            var handler = PropertyChanged;
            if (handler != null)
            {
                // Raises one event per name, in the order given; an empty args array raises
                // nothing.
                foreach (var arg in args)
                {
                    handler(this, new PropertyChangedEventArgs(arg));
                }
            }
        }

        /// <summary>
        /// Works like the single-name overload, but the old and new values are passed into the args
        /// object so handlers that cast to PropertyChangedEventArgsEx can use them.
        /// </summary>
        [Localizable(false)]
        protected void OnPropertyChanged(String propertyName, object oldValue, object newValue)
        {
            if (BlockPropertyChangedEvent)
                return;
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgsEx(propertyName, oldValue, newValue));
        }

        [Localizable(false)]
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] String propertyName = null)
        {
            // The static object.Equals handles null on either side and boxes value types.
            // Returning false tells the caller that nothing changed and no event was raised.
            if (Equals(field, value)) return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void SetProperty<T>(ref T field, T value, String propertyName, T min, T max)
            where T : IComparable
        {
            // The equality test uses the incoming value before MakeInRange adjusts it, not the
            // adjusted result.
            if (Equals(field, value)) return;
            field = Utils.MakeInRange(value, min, max);
            OnPropertyChanged(propertyName);
        }
        #endregion
        #region log methods

        protected void Log(Exception ex, bool isProcessing = false)
        {
            StaticLog.LogObject(this, ex, isProcessing);
        }

        [Localizable(false)]
        protected void Log(String type, string message, params object[] args)
        {
            StaticLog.LogObject(this, type, message, args);
        }

        [Localizable(false)]
        protected void LogCollapsed(String collapsedGroup, String type, string message, params object[] args)
        {
            // Example: groups A, A, B, A log as start...A, A, start...B, start...A. Only a change
            // of group opens a new one.
            if (prevGroup != collapsedGroup)
            {
                prevGroup = collapsedGroup;
                StaticLog.LogCollapsed(this, "start..." + collapsedGroup, type, "^^^^^|" + message, args);
            }
            else
            {
                StaticLog.LogCollapsed(this, collapsedGroup, type, "_____|" + message, args);
            }
        }

        [Localizable(false)]
        protected void LogPanel(string message, params object[] args)
        {
            Log("Panel", message, args);
        }

        /// <summary>
        /// Logs on behalf of sender, not this object.
        /// </summary>
        protected void Log(object sender, LogEventArgs args)
        {
            StaticLog.LogObject(sender, args);
        }

        #endregion
    }
}

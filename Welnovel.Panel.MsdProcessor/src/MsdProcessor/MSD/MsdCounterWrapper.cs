/*
 * Exposes one TimeSpan field of a shared counters object as a bindable counter. Value reads and
 * writes go through the getter and setter delegates straight into the object held in _counters,
 * and change notifications tell views to read Value again. Update swaps in a newly queried object.
 * Reset marks this counter's field on a fresh object and passes that object to OnReset
 * subscribers, who carry out the actual reset.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.MsdProcessor.MSD
{
    internal class MsdCounterWrapper<T> : NotifyPropertyChanged, IMsdCounter
    {
        private readonly TimeSpan _maxValue;
        private readonly MsdCounterUnit _unit;
        private readonly Func<T, TimeSpan> _getter;
        private readonly Action<T, TimeSpan> _setter;
        private readonly string _id;
        /// <summary>
        /// Not readonly because Update replaces it, so writes made through Value before an Update
        /// stay on the old object.
        /// </summary>
        private T _counters;

        public MsdCounterWrapper(string id, T counters, Func<T, TimeSpan> getter, Action<T, TimeSpan> setter, TimeSpan maxValue, string name, string action, MsdCounterUnit unit)
        {
            Name = name;
            Action = action;
            _id = id;
            _counters = counters;
            _maxValue = maxValue;
            _unit = unit;
            _getter = getter;
            _setter = setter;
        }

        public TimeSpan DefaultMax
        {
            get { return _maxValue; }
        }

        public TimeSpan Value
        {
            get
            {
                return _getter(_counters);
            }
            set
            {
                _setter(_counters, value);
                RaisePropertyChanged("Value");
            }
        }

        public string Name { get; private set; }

        public string Action { get; private set; }

        public IMsdCounterUnit Unit
        {
            get
            {
                return _unit;
            }
        }

        public string Id
        {
            get { return _id; }
        }

        void IMsdCounter.Reset()
        {
            // Needs a public parameterless constructor on T. In the new instance only this
            // counter's field holds TimeSpan.MaxValue, and the other fields keep their constructor
            // defaults.
            Reset((T)Activator.CreateInstance(typeof(T)));
        }

        public void Update(T counters)
        {
            _counters = counters;
            RaisePropertyChanged("Value");
        }

        public void Reset(T counters)
        {
            // Writes into the instance passed in, not into _counters, so Value is unchanged until
            // a later Update.
            _setter(counters, TimeSpan.MaxValue);
            RaiseOnReset(counters);
        }

        internal event Action<T> OnReset;

        protected virtual void RaiseOnReset(T counters)
        {
            // Copying to a local means a handler removed after the null check cannot turn the call
            // into a null invocation.
            var handler = OnReset;

            if (handler != null) handler(counters);
        }
    }
}

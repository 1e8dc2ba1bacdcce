/*
 * Runs an ordered list of events against one instrument and wires the events to each other. Adding
 * an event initializes it with the current instrument and the shared Cancellation, and hooks it to
 * variable lookups and device retargeting; removing an event unhooks it. Init sets the instrument
 * for all events. Start queues Work, which runs the active events in order, each to completion.
 * Stop sets the shared flag that ends both the current wait and the loop.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.ServiceOperations
{
    [Serializable]
    [XmlInclude(typeof(WaitValueEvent))]
    [XmlInclude(typeof(StageWaitEvent))]
    [XmlInclude(typeof(SetParamEvent))]
    [XmlInclude(typeof(TimeWaitEvent))]
    [XmlInclude(typeof(CommandEvent))]
    [XmlInclude(typeof(GetParamValueEvent))]
    [XmlInclude(typeof(WaitUserActivityEvent))]
    [XmlInclude(typeof(VariablesEvent))]
    public class ServiceOperation : NotifyPropertyChanged
    {
        /// <summary>
        /// The order of this list is the execution order in Work and the search order for
        /// variables.
        /// </summary>
        private readonly ObservableCollection<ServiceOperationEvent> _events =
            new ObservableCollection<ServiceOperationEvent>();

        /// <summary>
        /// One instance serves the whole operation. Every event gets this same object in Init, so
        /// Stop reaches whichever event is waiting.
        /// </summary>
        private readonly Cancellation _cancellation = new Cancellation();

        private string _name = Properties.Resources.ServiceOperation_NewOperation;

        private string _id = Guid.NewGuid().ToString("B");

        private IInstrument2 _instrument;

        private string _icon;

        public ServiceOperation()
        {
            _events.CollectionChanged += EventsCollectionChanged;
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Icon
        {
            get { return _icon; }
            set { SetProperty(ref _icon, value); }
        }

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private bool _isBusy;
        [XmlIgnore]
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        private bool _isSelected;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected { get { return _isSelected; } set { SetProperty(ref _isSelected, value); } }

        public ObservableCollection<ServiceOperationEvent> Events
        {
            get { return _events; }
        }
        private void EventsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                e.NewItems
                    .OfType<ServiceOperationEvent>()
                    .ProcessAll(ev =>
                                 {
                                     // Uses the instrument from the last Init call, or null if
                                     // Init has not run yet; a later Init re-initializes all
                                     // events.
                                     ev.Init(_instrument, _cancellation);
                                 });
                e.NewItems
                    .OfType<IVariableDependentEvent>()
                    .ProcessAll(ev => ev.OnGetValues += GetVariables);

                e.NewItems
                    .OfType<ParamDependentEvent>()
                    .ProcessAll(ev => ev.ParamIdChanged += ParamIdChanged);
            }
            if (e.OldItems != null)
            {
                e.OldItems
                    .OfType<IVariableDependentEvent>()
                    .ProcessAll(ev => ev.OnGetValues -= GetVariables);
                e.OldItems
                    .OfType<ParamDependentEvent>()
                    .ProcessAll(ev => ev.ParamIdChanged -= ParamIdChanged);
            }
        }
        private void ParamIdChanged(ParamDependentEvent ev, ParamId oldParamId, ParamId newParamId)
        {
            // Retargeting applies only when the changed event follows its device and its device id
            // stayed the same; a new device id leaves the other events alone. Example: if one
            // event on device 3 number 1 switches to device 3 number 2, every synchronized event
            // on 3/1 moves to 3/2, each keeping its own parameter.
            if (!ev.IsDeviceSynchronized) return;
            if (oldParamId.DeviceId != newParamId.DeviceId) return;
            foreach (var eventToUpdate in _events.OfType<ParamDependentEvent>().Where(e => e.IsDeviceSynchronized && e.ParamId.DeviceId == oldParamId.DeviceId && e.ParamId.DeviceNumber == oldParamId.DeviceNumber).ToArray())
            {
                try
                {
                    // Detaching first stops this assignment from re-entering the handler for each
                    // updated event. The finally block reattaches the handler even if the setter
                    // throws.
                    eventToUpdate.ParamIdChanged -= ParamIdChanged;

                    eventToUpdate.ParamId = new ParamId
                    {
                        DeviceId = newParamId.DeviceId,
                        DeviceNumber = newParamId.DeviceNumber,
                        ParameterId = eventToUpdate.ParamId.ParameterId,
                        DeviceName = newParamId.DeviceName,
                        ParamName = eventToUpdate.ParamId.ParamName,
                        IsParamIdManual = eventToUpdate.ParamId.IsParamIdManual
                    };
                }
                finally
                {
                    eventToUpdate.ParamIdChanged += ParamIdChanged;
                }
            }
        }

        internal System.Collections.Generic.IEnumerable<Variable> GetVariables()
        {
            // Evaluated lazily on each enumeration, so callers also see variables of events added
            // later. Duplicate Ids come back in event order.
            return _events.OfType<IVariablesContainerEvent>().SelectMany(ev => ev.GetVariables());
        }

        public void Init(IInstrument2 instrument)
        {
            _instrument = instrument;
            foreach (var e in _events)
            {
                e.Init(instrument, _cancellation);
            }
        }

        public void Start()
        {
            // The flag is cleared first so that an earlier Stop does not end the new run at once.
            _cancellation.IsCancelled = false;
            PanelThreadHelper.QueueUserWorkItem(Work);
        }

        public void Stop()
        {
            // Only raises the flag: a DoWork call already running is not interrupted, but the wait
            // loop and the event loop both check it.
            _cancellation.IsCancelled = true;
        }

        private void Work()
        {
            IsBusy = true;

            try
            {
                // TakeWhile rechecks the flag before each event, so cancellation stops the loop at
                // the next event boundary. An exception from an event also ends the run, and
                // finally still clears IsBusy.
                foreach (var @event in _events.TakeWhile(@event => !_cancellation.IsCancelled))
                {
                    if (@event.IsActive)
                    {
                        @event.Work();
                    }
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}

/*
 * Base for one step of a service operation. Work calls DoWork once, then polls IsFinished every
 * WaitTimeout milliseconds until it returns true or the shared Cancellation is set, keeping IsBusy
 * true throughout. For any event whose IsFinished can return false, Init must run before Work,
 * because the polling reads the Cancellation that Init stores.
 */
using System;
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.ServiceOperations
{
    [Serializable]
    public abstract class ServiceOperationEvent : NotifyPropertyChanged
    {
        private bool _isActive = true;
        private Cancellation _cancellationToken;
        private const int WaitTimeout = 100;
        private IInstrument2 _instrument;
        private bool _isBusy;
        private string _comment;
        public abstract string Description { get; }
        protected abstract void DoWork();
        protected abstract bool IsFinished();

        /// <summary>
        /// Returns a new default instance of the concrete type.
        /// </summary>
        public abstract ServiceOperationEvent CreateInstance();
        internal void Init(IInstrument2 instrument, Cancellation cancellationToken)
        {
            Instrument = instrument;
            _cancellationToken = cancellationToken;
        }
        public void Work()
        {
            IsBusy = true;

            try
            {
                DoWork();
                // Cancellation ends this wait but not a DoWork already in progress. Exceptions
                // propagate to the caller after finally resets IsBusy.
                while (!IsFinished() && !_cancellationToken.IsCancelled)
                {
                    Thread.Sleep(WaitTimeout);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        [XmlIgnore]
        public IInstrument2 Instrument
        {
            get { return _instrument; }
            set { SetProperty(ref _instrument, value); }
        }
        [XmlIgnore]
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }
        /// <summary>
        /// ServiceOperation.Work skips inactive events, but they keep their place in the list.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value); }
        }
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }
    }
}

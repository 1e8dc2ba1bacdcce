 /*
  * Implements a counting operation whose value comes from an attached IMsdCounter instead of a
  * stored field. Current converts the counter's value to the counter's unit and ignores writes, so
  * RaiseEvent changes nothing here. Reset clears the counter itself. Description, Instruction and
  * Units come from the counter and are null while none is attached. Counter is not serialized,
  * while CounterId and Limit are.
  */
 using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.Maintenance
{
    [Serializable]
    public class MsdMaintenanceOperation : EventMaintenanceOperation
    {
        private string _counterId;
        /// <summary>
        /// -1 marks "no limit chosen yet". The first counter assignment then fills it from the
        /// counter's DefaultMax in the counter's unit.
        /// </summary>
        private int _limit = -1;
        private IMsdCounter _counter;

        [XmlIgnore]
        public IMsdCounter Counter
        {
            get { return _counter; }
            set
            {
                // The old counter is unhooked first so its changes no longer reach this operation.
                if (_counter != null)
                {
                    _counter.PropertyChanged -= CounterPropertyChanged;
                }
                
                _counter = value;
                if (_counter == null)
                {
                    return;
                }

                _counter.PropertyChanged += CounterPropertyChanged;
                if (Limit == -1)
                {
                    // Runs only while Limit is still -1, so a limit loaded from file survives
                    // re-attaching the counter.
                    Limit = Counter.Unit.Convert(Counter.DefaultMax);
                }

                RaisePropertyChanged("Counter", "Current", "IsSignaled");
            }
        }

        /// <summary>
        /// A counter change means Current may have moved, so Current and IsSignaled are
        /// re-announced.
        /// </summary>
        private void CounterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Current", "IsSignaled");
        }

        public override int Limit
        {
            get{ return _limit;}
            set { SetProperty(ref _limit,value, "Limit"); }
        }

        public override int Current
        {
            get
            {
                if (_counter != null)
                {
                    return _counter.Unit.Convert(_counter.Value);
                }

                return 0;
            }
            set { }
        }
        
        public override string Units
        {
            get { return Counter != null ? Counter.Unit.Name : null; }
        }

        public override bool IsSignaled
        {
            // Uses >= because the counter value is not clamped to Limit.
            get { return IsActive && Counter != null  && Current >= Limit; }
        }
        

        /// <summary>
        /// Without a counter this does nothing.
        /// </summary>
        public override void Reset()
        {
            if (Counter == null)
            {
                return;
            }

            Counter.Reset();
        }

        protected override string Id
        {
            get { return "{50fc8e0d-cc7b-431f-a73a-f6666b579d80}"; }
        }

        public override string Description
        {
            get { return Counter != null ? Counter.Name : null; }
            set { }
        }

        public override string Instruction
        {
            get { return Counter != null ? Counter.Action : null; }
            set { }
        }

        public string CounterId
        {
            get { return _counterId; }
            set { SetProperty(ref _counterId, value, "CounterId"); }
        }
    }
}

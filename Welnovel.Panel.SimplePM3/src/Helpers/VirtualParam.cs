/*
 * Parameters whose values are kept in memory rather than read from a device. VirtualParam only
 * forwards to the Param constructors. VirtualParam<T> keeps typed assigned and measured values
 * behind replaceable getter and setter delegates. The untyped Assigned and Measured overrides and
 * the typed AssignedValue and MeasuredValue wrappers all go through those delegates.
 */
using System;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.SimplePM3.Helpers
{
    internal class VirtualParam : Param
    {
        public VirtualParam(string deviceId, int deviceNumber, string paramId, ParamInfos infos, IInstrument owner) : base(deviceId, deviceNumber, paramId, infos, owner)
        {

        }

        public VirtualParam(string deviceId, int deviceNumber, string paramId, ParamInfo info, IInstrument owner) : base(deviceId, deviceNumber, paramId, info, owner)
        {

        }

    }

    internal class VirtualParam<T> : VirtualParam
    {
        private T _assignedN;

        private T _measuredN;

        private Func<T, bool> _assignedSetter;

        private Func<T, bool> _measuredSetter;

        private Func<T> _assignedGetter;

        private Func<T> _measuredGetter;



        public VirtualParam(string deviceId, int deviceNumber, string paramId, ParamInfos infos, IInstrument owner) : base(deviceId, deviceNumber, paramId, infos, owner)
        {
            Init();
        }

        public VirtualParam(string deviceId, int deviceNumber, string paramId, ParamInfo info, IInstrument owner) : base(deviceId, deviceNumber, paramId, info, owner)
        {
            Init();
        }

        /// <summary>
        /// The default delegates read and write the private backing fields and report every write
        /// as a change.
        /// </summary>
        private void Init()
        {
            _assignedSetter = obj =>
            {
                _assignedN = obj;
                return true;
            };
            _assignedGetter = () =>
            {
                return _assignedN;
            };

            _measuredSetter = obj =>
            {
                _measuredN = obj;
                return true;
            };
            _measuredGetter = () =>
            {
                return _measuredN;
            };
        }

        public override object Assigned
        {
            get { return _assignedGetter(); }
            set
            {
                // The value is cast to T, so a value of another type throws, and the change
                // notification is raised only when the setter returns true, letting a custom
                // setter reject a write or stay silent.
                if (_assignedSetter((T)value))
                    RaisePropertyChanged("Assigned");
            }
        }

        /// <summary>
        /// Goes through Assigned, so it uses the same delegates and notification.
        /// </summary>
        public T AssignedValue
        {
            get { return (T)Assigned; }
            set{Assigned = value;}
        }
        
        /// <summary>
        /// Replacing only the getter or only the setter separates the two: the default pair shares
        /// _assignedN, while a custom delegate need not use it.
        /// </summary>
        public Func<T> AssignedGetter
        {
            get { return _assignedGetter; }
            set
            {
                _assignedGetter = value;
            }
        }

        public Func<T, bool> AssignedSetter
        {
            get { return _assignedSetter; }
            set
            {
                _assignedSetter = value;
            }
        }

        public override object Measured
        {
            get { return _measuredGetter(); }
            set
            {
                if(_measuredSetter((T)value))
                    RaisePropertyChanged("Measured");
            }
        }

        public T MeasuredValue
        {
            get { return (T)Measured; }
            set { Measured = value; }
        }

        /// <summary>
        /// The same rule as for the assigned pair holds here: a custom getter need not read what
        /// the setter stores.
        /// </summary>
        public Func<T> MeasuredGetter
        {
            get { return _measuredGetter; }
            set
            {
                _measuredGetter = value;
            }
        }

        public Func<T, bool> MeasuredSetter
        {
            get { return _measuredSetter; }
            set
            {
                _measuredSetter = value;
            }
        }

    }
}

/*
 * Tracks one on/off sensor check in service mode. ServiceASModel writes raw bytes into
 * ObjectValue, and each read of State decodes 0x01 as Open and 0x02 as Close. The parameter counts
 * as Passed once both states have been seen since the last Reset.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASService
{
    public class ServiceCheckParameter : BasePropertyChanged, IParameter
    {
        public ServiceCheckParameter(System.Enum id)
        {
            EnumId = id;
            // Casting (object)id to int unboxes, so the enum passed in must have int as its
            // underlying type. Any other underlying type throws InvalidCastException.
            Init((int)(object)id);
        }
        
        public System.Enum EnumId { get; private set; }
        private void Init(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
        #region ObjectValue

        public object ObjectValue
        {
            get { return _objectValue; }
            set
            {
                _objectValue = value;
                // Raises "State" rather than "ObjectValue", so bindings re-read State and the
                // decoding below runs again.
                OnPropertyChanged("State");
            }
        }
        object _objectValue;

        #endregion

        /// <summary>
        /// Reading this property has a side effect: a recognised value is recorded in _list, which
        /// may set Passed. Anything other than a byte 0x01 or 0x02, including null after Reset,
        /// reads as Unknown and is not recorded.
        /// </summary>
        public SensorState State
        {
            get
            {
                var v = ObjectValue;
                if (v is byte == false)
                    return SensorState.Unknown;

                switch ((byte)v)
                {
                    case 0x01:
                        return SetupSensorState(SensorState.Open);
                    case 0x02:
                        return SetupSensorState(SensorState.Close);
                    default:
                        return SensorState.Unknown;
                }
            }
        }
        
        List<SensorState> _list = new List<SensorState>();

        bool _passed;
        public bool Passed
        {
            get { return _passed; }
            private set { SetProperty(ref _passed, value, "Passed"); }
        }

        /// <summary>
        /// _list holds each distinct state seen, so it holds at most Open and Close. Passed turns
        /// true when the second distinct state arrives and stays true until Reset.
        /// </summary>
        SensorState SetupSensorState(SensorState state)
        {
            if (_list.Contains(state) == false)
                _list.Add(state);

            if (_list.Count > 1)
            {
                Passed = true;
            }
            return state;
        }

        public void Reset()
        {
            _list.Clear();
            Passed = false;
            ObjectValue = null;
        }
    }
}

/*
 * A parameter whose Measured, Controlled, Assigned, Wrong and AllowableValue values can be
 * redirected to delegates, so that it reads and writes a property of another object instead of its
 * own fields. Each value property uses its getter delegate when one is set and its backing field
 * otherwise, and does the same for writes. Every write raises PropertyChanged under the value's
 * name. A name map lets a change reported under the source property's name be raised again under
 * the wrapper property's name.
 */
using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia.Helpers
{
    public class ParamPropertyWrapper : Param
    {
        /// <summary>
        /// Maps a source property name to the wrapper property name to raise for it. There is one
        /// entry per source name, and a later SetPropertyMap for the same name replaces the earlier
        /// one.
        /// </summary>
        private Dictionary<string, string> _propertyMap = new Dictionary<string, string>();
        /// <summary>
        /// These fields are fallback storage, used only while the matching getter or setter
        /// delegate is null.
        /// </summary>
        private object _measured;
        private object _controlled;
        private object _assigned;
        private object _allowable;
        private bool _wrong;
        private Func<object> _measuredGetter;
        private Action<object> _measuredSetter;
        private Func<object> _controlledGetter;
        private Action<object> _controlledSetter;
        private Func<object> _assignedGetter;
        private Action<object> _assignedSetter;
        private Action<bool> _wrongSetter;
        private Func<bool> _wrongGetter;
        private Action<object> _allowableSetter;
        private Func<object> _allowableGetter;
        private IDevice _ownerDevice;

        /// <summary>
        /// These are the names handed to SetProperty for AllowableSetter, AllowableGetter and
        /// OwnerDevice. The other delegate properties call SetProperty without a name.
        /// </summary>
        public string AllowableSetterPropertyName = "AllowableSetter";
        public string AllowableGetterPropertyName = "AllowableGetter";
        public string OwnerDevicePropertyName = "OwnerDevice";

        /// <summary>
        /// The two constructors differ only in taking a ParamInfos or a single ParamInfo. Both
        /// record the owning device, which PropertyCollector passes as null when the source is not
        /// an IDevice.
        /// </summary>
        internal ParamPropertyWrapper(string deviceId, int deviceNumber, string paramId, ParamInfos infos, IInstrument owner, IDevice ownerDevice)
            : base(deviceId, deviceNumber, paramId, infos, owner)
        {
            _ownerDevice = ownerDevice;
        }

        internal ParamPropertyWrapper(string deviceId, int deviceNumber, string paramId, ParamInfo info, IInstrument owner, IDevice ownerDevice)
            : base(deviceId, deviceNumber, paramId, info, owner)
        {
            _ownerDevice = ownerDevice;
        }

        public Func<object> MeasuredGetter
        {
            get { return _measuredGetter; }
            set { SetProperty(ref _measuredGetter, value); }
        }
        public Action<object> MeasuredSetter
        {
            get { return _measuredSetter; }
            set { SetProperty(ref _measuredSetter, value); }
        }

        public override object Measured
        {
            // The getter delegate runs on every read, so the value is live. With no getter the
            // field is returned, even when a setter delegate exists and writes bypass that field.
            get { return MeasuredGetter != null ? MeasuredGetter() : _measured; }
            set
            {
                if (MeasuredSetter != null)
                    MeasuredSetter(value);
                else
                    _measured = value;
                // This is raised after either path, with no comparison, so writing the same value
                // still notifies.
                RaisePropertyChanged("Measured");
            }
        }

        public Func<object> ControlledGetter
        {
            get { return _controlledGetter; }
            set { SetProperty(ref _controlledGetter, value); }
        }
        public Action<object> ControlledSetter
        {
            get { return _controlledSetter; }
            set { SetProperty(ref _controlledSetter, value); }
        }

        public override object Controlled
        {
            get { return ControlledGetter != null ? ControlledGetter() : _controlled; }
            set
            {
                if (ControlledSetter != null)
                    ControlledSetter(value);
                else
                    _controlled = value;
                RaisePropertyChanged("Controlled");
            }
        }

        public Func<object> AssignedGetter
        {
            get { return _assignedGetter; }
            set { SetProperty(ref _assignedGetter, value); }
        }
        public Action<object> AssignedSetter
        {
            get { return _assignedSetter; }
            set { SetProperty(ref _assignedSetter, value); }
        }

        public override object Assigned
        {
            get { return AssignedGetter != null ? AssignedGetter() : _assigned; }
            set
            {
                if (AssignedSetter != null)
                    AssignedSetter(value);
                else
                    _assigned = value;
                RaisePropertyChanged("Assigned");
            }
        }

        public Action<bool> WrongSetter
        {
            get { return _wrongSetter; }
            set { SetProperty(ref _wrongSetter, value); }
        }

        public Func<bool> WrongGetter
        {
            get { return _wrongGetter; }
            set { SetProperty(ref _wrongGetter, value); }
        }

        public override bool Wrong
        {
            // WrongGetter returns bool directly. PropertyCollector builds it by casting the source
            // property's value, so that property must be a bool.
            get { return WrongGetter != null ? WrongGetter() : _wrong; }
            set
            {
                if (WrongSetter != null)
                    WrongSetter(value);
                else
                    _wrong = value;
                RaisePropertyChanged("Wrong");
            }
        }

        public override object AllowableValue
        {
            get { return AllowableGetter != null ? AllowableGetter() : _allowable; }
            set
            {
                if (AllowableSetter != null)
                    AllowableSetter(value);
                else
                    _allowable = value;
                RaisePropertyChanged("AllowableValue");
            }
        }

        public Action<object> AllowableSetter
        {
            get { return _allowableSetter; }
            set { SetProperty(ref _allowableSetter, value, AllowableSetterPropertyName); }
        }
        public Func<object> AllowableGetter
        {
            get { return _allowableGetter; }
            set { SetProperty(ref _allowableGetter, value, AllowableGetterPropertyName); }
        }

        /// <summary>
        /// Example: SetPropertyMap("Pressure", "Measured") makes
        /// NotifyWrappedPropertyChanged("Pressure") raise PropertyChanged("Measured").
        /// </summary>
        public void SetPropertyMap(string wrappedPropertyName, string nativePropertyName)
        {
            _propertyMap[wrappedPropertyName] = nativePropertyName;
        }

        public void NotifyWrappedPropertyChanged(string propertyName)
        {
            string prop;
            // A name that was never mapped is ignored and raises nothing.
            if (!_propertyMap.TryGetValue(propertyName, out prop))
                return;
            RaisePropertyChanged(prop);
        }

        /// <summary>
        /// Internal, so only this assembly can change the owning device after construction.
        /// </summary>
        internal IDevice OwnerDevice
        {
            get { return _ownerDevice; }
            set { SetProperty(ref _ownerDevice, value, OwnerDevicePropertyName); }
        }
    }
}

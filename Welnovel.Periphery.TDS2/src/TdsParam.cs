/*
 * Wraps another parameter under a different device number. Reads and writes of Assigned, Measured,
 * Controlled, Wrong and AllowableValue go straight to the source. Every property change on the
 * source is re-raised by the wrapper, so bindings to the wrapper update too. Dispose detaches that
 * handler, which stops the forwarding.
 */
using System;
using System.ComponentModel;
using Welnovel.Panel.Common;

namespace Welnovel.Periphery.TDS2
{
    public class TdsParam : Param, IDisposable
    {
        private readonly Param _param;

        public TdsParam(string deviceId, int deviceNumber, string paramId, ParamInfos infos, IInstrument owner)
            : base(deviceId, deviceNumber, paramId, infos, owner)
        {
        }

        public TdsParam(string deviceId, int deviceNumber, string paramId, ParamInfo info, IInstrument owner)
            : base(deviceId, deviceNumber, paramId, info, owner)
        {
        }

        public TdsParam(Param param, int number)
            : base(param)
        {
            // Only the device number changes. For example, a source TDSA/1/TubeEP wrapped with
            // number 2 gets the id TDSA/2/TubeEP.
            _id= new Id(param.Id.DeviceId, number, param.Id.ParamId);
            _param = param;
            _param.PropertyChanged += ParamPropertyChanged;
        }

        private void ParamPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name is forwarded unchanged, so the wrapper reports the same properties the
            // source reports.
            RaisePropertyChanged(e.PropertyName);
        }

        public override object Assigned
        {
            get
            {
                return _param.Assigned;
            }
            set
            {
                // Wrappers built by the first two constructors have no source, so their setters
                // return without doing anything.
                if (_param == null) return;
                _param.Assigned = value;
                RaisePropertyChanged("Assigned");
            }
        }

        public override object Measured
        {
            get
            {
                return _param.Measured;
            }
            set
            {
                if (_param == null) return;
                _param.Measured = value;
                RaisePropertyChanged("Measured");
            }
        }

        public override object Controlled
        {
            get
            {
                return _param.Controlled;
            }
            set
            {
                if (_param == null) return;
                _param.Controlled = value;
                RaisePropertyChanged("Controlled");
            }
        }

        public override bool Wrong
        {
            get
            {
                return _param.Wrong;
            }
            set
            {
                if (_param == null) return;
                _param.Wrong = value;
                RaisePropertyChanged("Wrong");
            }
        }

        public override object AllowableValue
        {
            get
            {
                return _param.AllowableValue;
            }
            set
            {
                if (_param == null) return;
                _param.AllowableValue = value;
                RaisePropertyChanged("AllowableValue");
            }
        }

        public void Dispose()
        {
            _param.PropertyChanged -= ParamPropertyChanged;
        }
    }
}

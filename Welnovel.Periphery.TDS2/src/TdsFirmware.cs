/*
 * Exposes a module's serial and version as strings taken from two instrument parameters, and
 * relays any change of either parameter as a property change of this object. The parameters are
 * set with the init methods after construction; until then the values and the device name are
 * null. Upload passes the stored device id to the instrument.
 */
using System;
using System.ComponentModel;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Periphery.TDS2
{
    /// <summary>
    /// 模块的固件数据：序号、版本
    /// </summary>
    public class TdsFirmware : NotifyPropertyChanged
    {
        private readonly InstrumentWrapper _instrument;
        private readonly string _deviceId;
        private Param _versionParam;
        private Param _serialParam;

        public TdsFirmware(InstrumentWrapper instrument, string deviceId)
        {
            _instrument = instrument;
            _deviceId = deviceId;
        }

        public void InitVersion(Param param)
        {
            InitParam(param, () => _versionParam, p => _versionParam = p);
        }

        public void InitSerial(Param param)
        {
            InitParam(param, () => _serialParam, p => _serialParam = p);
        }

        private void InitParam(Param param, Func<Param> getter, Action<Param> setter)
        {
            // Unhooking the old parameter first stops a replaced parameter from still raising
            // changes here, and passing the same parameter again leaves one subscription.
            var oldParam = getter();
            if (oldParam != null)
                oldParam.PropertyChanged -= ParamChanged;
            setter(param);
            param.PropertyChanged += ParamChanged;
            RaisePropertyChanged();
        }

        private void ParamChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged();
        }

        public string Serial { get { return GetValue(_serialParam); } }
        public string Version { get { return GetValue(_versionParam); } }

        public string DeviceName
        {
            // Comes from the version parameter only, so it stays null until InitVersion runs even
            // if the serial is set.
            get { return _versionParam == null ? null : _versionParam.Info.Device.Name; }
        }

        private string GetValue(Param param)
        {
            // The measured value wins; the assigned value is used only when the measured one is
            // null or not a string, and the result is null if neither is a string.
            return param == null ? null : param.Measured as string ?? param.Assigned as string;
        }

        public void Upload()
        {
            _instrument.UploadFirmware(_deviceId);
        }

        public string DeviceId
        {
            get { return _deviceId; }
        }
    }
}

/*
 * A read-only parameter whose Measured value comes from a firmware object. The main constructor
 * builds the device id by prefixing TDSA to the firmware's DeviceId and stores whether to report
 * the version or the serial. It also re-raises Measured whenever the firmware reports any property
 * change.
 */
using System;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Periphery.TDS2.Properties;

namespace Welnovel.Periphery.TDS2
{
    public class TdsFirmwareParam : Param
    {
        private readonly FirmwareParamType _paramType;

        public TdsFirmwareParam(TdsFirmware firmware, int deviceNumber, FirmwareParamType paramType, ParamInfos paramInfos)
            : this(String.Format("TDSA{0}", firmware.DeviceId), deviceNumber, paramType.ToString(), paramInfos, null, firmware)
        {
            Firmware = firmware;
            // The handler ignores which firmware property changed, so every firmware change makes
            // bindings reread Measured.
            Firmware.PropertyChanged += (sender, args) => RaisePropertyChanged("Measured");
            _paramType = paramType;
        }

        public TdsFirmwareParam(string deviceId, int deviceNumber, string paramId, ParamInfos infos, IInstrument owner, TdsFirmware firmware)
            : base(deviceId, deviceNumber, paramId, infos, owner)
        {
            Firmware = firmware;
        }

        public TdsFirmwareParam(string deviceId, int deviceNumber, string paramId, ParamInfo info, IInstrument owner, TdsFirmware firmware)
            : base(deviceId, deviceNumber, paramId, info, owner)
        {
            Firmware = firmware;
        }

        public TdsFirmwareParam(Param param, TdsFirmware firmware)
            : base(param)
        {
            Firmware = firmware;
        }

        public TdsFirmware Firmware { get; private set; }

        public override object Measured
        {
            get
            {
                // Only the main constructor sets _paramType. A type other than Version or Serial
                // falls through to the literal "Error Binding" text.
                switch (_paramType)
                {
                    case FirmwareParamType.Version: return Firmware.Version;
                    case FirmwareParamType.Serial: return Firmware.Serial;
                }
                return "Error Binding";
            }
            // Writes are ignored because the value is always read from the firmware.
            set { }
        }
    }
}

/*
 * Exposes one field of a sample's information (place, name or sampling date) as a Modbus parameter
 * for a given start channel. A cache event delivers new sample info, which the instance keeps only
 * when the channel matches, and then it announces a Value change. Value picks the field according
 * to ParamType. Length and ParamTypeStr size and type the register block to match, and Serialize
 * writes the current value out.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Converter.Logger;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.ModBus.Properties;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class ModBusSampleInfoParam : ModBusParam
    {
        /// <summary>
        /// String fields use this fixed size both as Length and as the limit passed to AsString,
        /// which keeps the declared size and the written data in step.
        /// </summary>
        private const int StringParamLength = 30;

        private SampleInfoParamType _paramType;
        private int _startChannel;
        private IAnalysisSampleInfo _sampleInfo;

        public string ParamTypePropertyName = "ParamType";
        public string StartChannelPropertyName = "StartChannel";

        public ModBusSampleInfoParam()
        {
            // This subscribes to a static event, so Dispose must run for the instance to be
            // released.
            SampleInfoCache.SampleInfoChanged += SampleInfoChanged;
        }

        private void SampleInfoChanged(IAnalysisSampleInfo sampleInfo, int startChannel)
        {
            // Updates for other channels are ignored. The kept info is not cleared when
            // StartChannel changes; it is replaced only by the next matching event.
            if (StartChannel != startChannel)
                return;

            _sampleInfo = sampleInfo;

            RaisePropertyChanged(nameof(Value));
        }

        public override ushort Length
        {
            get
            {
                switch (ParamType)
                {
                    case SampleInfoParamType.SamplingPlace:
                    case SampleInfoParamType.SampleName:
                        return StringParamLength;

                    case SampleInfoParamType.SamplingDate:
                        // The date is sent as a double, which is 8 bytes and so fills four 16-bit
                        // registers.
                        return 4;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Channels are shown one-based. For example, SampleName with StartChannel 0 gives the
        /// resource text for SampleInfoParamType_SampleName followed by " Start-1".
        /// </summary>
        public override string Description => $"{TypeDescriptor.GetConverter(ParamType).ConvertToString(ParamType)} Start-{StartChannel + 1}";

        public override string ParamTypeStr
        {
            get
            {
                switch (ParamType)
                {
                    case SampleInfoParamType.SamplingPlace:
                    case SampleInfoParamType.SampleName:
                        return "String";
                    case SampleInfoParamType.SamplingDate:
                        return "Double";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override byte Serialize(StreamWrapper wrapper)
        {
            try
            {
                switch (ParamType)
                {
                    case SampleInfoParamType.SamplingPlace:
                    case SampleInfoParamType.SampleName:
                        // The setter delegate does nothing, so only the getter contributes. A null
                        // Value is written as an empty string.
                        wrapper.AsString(() => Value as string ?? string.Empty, s => { }, StringParamLength);
                        break;

                    case SampleInfoParamType.SamplingDate:
                        wrapper.AsDouble(() => Convert.ToDouble(Value), d => { }, false);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception e)
            {
                // Errors are logged rather than rethrown, and the method still returns 0.
                EventsLogger.Error(this, e, "{7a919414-86f4-4c06-a3cc-d8bf0cb756b1}");
            }

            return 0;
        }

        public SampleInfoParamType ParamType
        {
            get => _paramType;
            // Changing the type also changes Length and Value, so both are announced along with
            // it.
            set => SetProperty(ref _paramType, value, ParamTypePropertyName, nameof(Length), nameof(Value));
        }

        public int StartChannel
        {
            get => _startChannel;
            set => SetProperty(ref _startChannel, value, StartChannelPropertyName, nameof(Value));
        }

        [XmlIgnore]
        public new object Value
        {
            get
            {
                switch (ParamType)
                {
                    case SampleInfoParamType.SamplingPlace:
                        return _sampleInfo?.SamplingPlace ?? string.Empty;

                    case SampleInfoParamType.SampleName:
                        return _sampleInfo?.SampleName ?? string.Empty;

                    case SampleInfoParamType.SamplingDate:
                        // With no sample info, the date is 0.
                        return _sampleInfo?.SamplingDate.ToOADate() ?? 0d;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override string ToString()
        {
            return Resources.SampleInfo;
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unhooking releases the static event's reference to this instance.
            SampleInfoCache.SampleInfoChanged -= SampleInfoChanged;
        }
    }
}

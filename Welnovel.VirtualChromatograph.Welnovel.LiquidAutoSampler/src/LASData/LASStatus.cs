using System.Runtime.Serialization;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Helpers;

    /// <summary>
    /// Autosampler status class.
    /// </summary>
    [Serializable]
    [DataContract]
    public class LASStatus : ILasStatus, IFrame, INotifyPropertyChanged
    {
        /// <summary>
        /// Device state field.
        /// </summary>
        private int _deviceState;

        /// <summary>
        /// Device stage field.
        /// </summary>
        private int _deviceStage;

        /// <summary>
        /// Device error field.
        /// </summary>
        private int _deviceError;

        /// <summary>
        /// Device syringe cycle number field.
        /// </summary>
        private int _deviceSyringeCycleNumber;

        /// <summary>
        /// Device tap rotation cylce number field.
        /// </summary>
        private int _deviceTapRotationCycleNumber;

        /// <summary>
        /// Device syringe volume field.
        /// </summary>
        private int _deviceSyringeVolume;

        /// <summary>
        /// Device syringe scale lenght field.
        /// </summary>
        private float _deviceSyringeScaleLength;

        /// <summary>
        /// Device stage string.
        /// </summary>
        public const string DeviceStageStr = "DeviceStage";

        /// <summary>
        /// Device error string.
        /// </summary>
        public const string DeviceErrorStr = "DeviceError";

        /// <summary>
        /// Serializes model class.
        /// </summary>
        /// <param name="stream">Stream.</param>
        public void Serialize(StreamWrapper stream)
        {
            // Only these five values travel in the Status frame, each as a UInt32. The syringe
            // volume, scale length, vial numbers and operation flags are not carried.
            stream.AsUInt32(() => DeviceState, val => DeviceState = val);
            stream.AsUInt32(() => DeviceStage, val => DeviceStage = val);
            stream.AsUInt32(() => DeviceError, val => DeviceError = val);
            stream.AsUInt32(() => DeviceSyringeCycleNumber, val => DeviceSyringeCycleNumber = val);
            // The frame order of these five values is part of the wire layout and must match the
            // reader.
            stream.AsUInt32(() => DeviceTapRotationCycleNumber, val => DeviceTapRotationCycleNumber = val);
        }

        /// <summary>
        /// Gets or sets OperationStatus.
        /// </summary>
        [XmlIgnore]
        public bool OperationStatus { get; set; }

        /// <summary>
        /// Gets or sets OperationFlag.
        /// </summary>
        [XmlIgnore]
        public bool OperationFlag { get; set; }

        /// <summary>
        /// Gets or sets device syringe volume field.
        /// </summary>
        [XmlIgnore]
        public int DeviceSyringeVolume
        {
            get
            {
                return _deviceSyringeVolume;
            }

            set
            {
                // PropertyChangedHelper.Raise receives both the new value and a reference to the
                // field, so the store and the change notification happen in one place.
                PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceSyringeVolume", value, ref _deviceSyringeVolume);
            }
        }

        /// <summary>
        /// Gets or sets device syringe scale length field.
        /// </summary>
        [XmlIgnore]
        public float DeviceSyringeScaleLength
        {
            get
            {
                return _deviceSyringeScaleLength;
            }

            set
            {
                PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceSyringeScaleLength", value, ref _deviceSyringeScaleLength);
            }
        }

        /// <summary>
        /// Gets or sets used vial number.
        /// </summary>
        [XmlIgnore]
        public int UsedVialNumber { get; set; }

        /// <summary>
        /// Gets or sets solvent vial number.
        /// </summary>
        [XmlIgnore]
        public int SolventVialNumber { get; set; }

        /// <summary>
        /// Gets or sets device syringe cycle number.
        /// </summary>
        public int DeviceSyringeCycleNumber
        {
            get
            {
                return _deviceSyringeCycleNumber;
            }

            set
            {
                // Int32.MaxValue itself is treated as overflow, and the stored count wraps to 0
                // instead of keeping the maximum.
                if (value < Int32.MaxValue)
                {
                    PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceSyringeCycleNumber", value, ref _deviceSyringeCycleNumber);
                }
                else
                {
                    // Negative values pass the check and are stored unchanged.
                    PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceSyringeCycleNumber", 0, ref _deviceSyringeCycleNumber);
                }
            }
        }

        /// <summary>
        /// Gets or sets device tap rotation cycle number.
        /// </summary>
        public int DeviceTapRotationCycleNumber
        {
            get
            {
                return _deviceTapRotationCycleNumber;
            }

            set
            {
                // The same wrap rule applies here: Int32.MaxValue or more is stored as 0.
                if (value < Int32.MaxValue)
                {
                    PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceTapRotationCycleNumber", value, ref _deviceTapRotationCycleNumber);
                }
                else
                {
                    PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceTapRotationCycleNumber", 0, ref _deviceTapRotationCycleNumber);
                }
            }
        }

        /// <summary>
        /// Property changed event.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets device state.
        /// </summary>
        [XmlIgnore]
        public int DeviceState
        {
            get
            {
                return _deviceState;
            }

            set
            {
                PropertyChangedHelper.Raise(PropertyChanged, this, "DeviceState", value, ref this._deviceState);
            }
        }

        /// <summary>
        /// Gets or sets device stage.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public int DeviceStage
        {
            get
            {
                return _deviceStage;
            }

            set
            {
                // The constant is used as the property name so that listeners can match it against
                // DeviceStageStr.
                PropertyChangedHelper.Raise(PropertyChanged, this, DeviceStageStr, value, ref this._deviceStage);
            }
        }

        /// <summary>
        /// Gets or sets device error.
        /// </summary>
        [DataMember]
        [XmlIgnore]
        public int DeviceError
        {
            get
            {
                return this._deviceError;
            }

            set
            {
                // The constant is used as the property name so that listeners can match it against
                // DeviceErrorStr.
                PropertyChangedHelper.Raise(PropertyChanged, this, DeviceErrorStr, value, ref this._deviceError);
            }
        }
    }
}

/*
 * Holds the autosampler calibration state as bindable properties. Every setter stores its value
 * first and then raises PropertyChanged with the property's name, so listeners read the new value
 * when notified. Data-contract serialization covers only the members marked DataMember, so the two
 * cycle counters and Command are left out of it. Binary serialization, enabled by Serializable,
 * writes all fields except the event.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    #region Calibration parameters

    [DataContract]
    [Serializable]
    public class LASCalibration : INotifyPropertyChanged
	{
        private int _deviceSyringeCycleNumber;
        private int _deviceTapRotationCycleNumber;
        private byte _motionDirection;
        /// <summary>
        /// A newly constructed instance starts at step 1 rather than 0.
        /// </summary>
        private byte _stepNumber = 1;
        private string _positionMessage;
        private byte _calibrationStage;
        private bool _calibrationStarted;
        private string _autosamplerMode;
        private byte _command;

        /// <summary>
        /// Not a DataMember, so a data-contract serializer neither writes nor restores this value.
        /// </summary>
        public int DeviceSyringeCycleNumber
        {
            get { return this._deviceSyringeCycleNumber; }
            set { _deviceSyringeCycleNumber = value; OnPropertyChanged("DeviceSyringeCycleNumber"); }
        }

        public int DeviceTapRotationCycleNumber
        {
            get { return this._deviceTapRotationCycleNumber; }
            set { _deviceTapRotationCycleNumber = value; OnPropertyChanged("DeviceTapRotationCycleNumber"); }
        }


        [DataMember]
        public byte MotionDirection
        {
            get { return this._motionDirection; }
            set { _motionDirection = value; OnPropertyChanged("MotionDirection"); }
        }

        [DataMember]
        public byte StepNumber
        {
            get { return this._stepNumber; }
            set { _stepNumber = value; OnPropertyChanged("StepNumber"); }
        }

        [DataMember]
        public string PositionMessage
        {
            get { return this._positionMessage; }
            // A null assignment keeps the previous message, but the change notification is still
            // raised.
            set { if (value != null) _positionMessage = value; OnPropertyChanged("PositionMessage"); }
        }

		[DataMember]
		public byte CalibrationStage
        {
            get { return this._calibrationStage; }
            set { _calibrationStage = value; OnPropertyChanged("CalibrationStage"); }
        }

        [DataMember]
		public bool CalibrationStarted
        {
            get { return this._calibrationStarted; }
            set { _calibrationStarted = value; OnPropertyChanged("CalibrationStarted"); }
        }

        [DataMember]
        public string AutosamplerMode
        {
            get { return this._autosamplerMode; }
            set { _autosamplerMode = value; OnPropertyChanged("AutosamplerMode"); }
        }

        /// <summary>
        /// Not a DataMember, so it is excluded from data-contract serialization, like the cycle
        /// counters.
        /// </summary>
        public byte Command
        {
            get { return this._command; }
            set { _command = value; OnPropertyChanged("Command"); }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The field target applies NonSerialized to the event's backing delegate, so subscribed
        /// handlers are not pulled into binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler that unsubscribes after the
            // null check cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
    #endregion
}

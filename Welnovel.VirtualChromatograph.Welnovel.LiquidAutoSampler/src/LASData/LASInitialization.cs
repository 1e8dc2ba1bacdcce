/*
 * Holds six integer device values, and every setter raises PropertyChanged for its own property.
 * Serialize passes DeviceType, DeviceSoftVersion and DeviceBoardVersion to the StreamWrapper, in
 * that order. Only DeviceSoftVersion and DeviceBoardVersion carry DataMember for data-contract
 * serialization. DeviceError, DeviceStatus and DeviceStage take part in neither.
 */
using System;
using System.Runtime.Serialization;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    /// <summary>
    /// 液体自动进样器初始化数据
    /// </summary>
    [Serializable]
    [DataContract]
    public class LASInitialization : ILasInitialization, IFrame, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Raises its notification through the DeviceTypeStr constant rather than a literal, so
        /// both spellings must stay equal to the property name.
        /// </summary>
        public int DeviceType { get { return this._deviceType; } set { this._deviceType = value;OnPropertyChanged(DeviceTypeStr); } }

        [DataMember]
        public int DeviceSoftVersion { get {return this._deviceSoftVersion;} set { this._deviceSoftVersion = value; OnPropertyChanged("DeviceSoftVersion");}}

        #region INotifyPropertyChanged 接口函数

        [field: NonSerialized] public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the event to a local first, so the null check and the call use the same delegate;
        /// it is virtual, so a derived class can change how notifications are raised.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public int DeviceError { get { return this._deviceError; } set { this._deviceError = value; OnPropertyChanged("DeviceError"); } }

        [DataMember]
        public int DeviceBoardVersion
        {
            get { return this._deviceBoardVersion; }
            set { this._deviceBoardVersion = value; OnPropertyChanged("DeviceBoardVersion"); }
        }

        public int DeviceStatus { get { return this._deviceStatus; } set { this._deviceStatus = value; OnPropertyChanged("DeviceStatus"); } }

        public int DeviceStage { get { return this._deviceStage; } set { this._deviceStage = value; OnPropertyChanged("DeviceStage"); } }
        /// <summary>
        /// The properties are int while the wrapper calls are AsUInt32, and the three lines set the
        /// order of the values handled; adding or moving one changes that order.
        /// </summary>
        public void Serialize(StreamWrapper stream)
        {
            stream.AsUInt32(() => this.DeviceType, val => this.DeviceType = val);
            stream.AsUInt32(() => this.DeviceSoftVersion, val => this.DeviceSoftVersion = val);
            stream.AsUInt32(() => this.DeviceBoardVersion, val => this.DeviceBoardVersion = val);
        }

        public const string DeviceTypeStr = "DeviceType";
        private int _deviceType;

        private int _deviceSoftVersion;

        private int _deviceError;

        private int _deviceBoardVersion;

        private int _deviceStatus;

        private int _deviceStage;
    }
}

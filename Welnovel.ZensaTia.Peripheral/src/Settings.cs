/*
 * Keeps one scheduler row's settings: mode id, start channel and volume live in a replaceable
 * InternalSettings object, and the other values live on Settings itself. StartChannel and Volume
 * on Settings pass straight through to Internal, so assigning a new Internal changes both at once,
 * and only InternalSettings hands their changes to SetProperty.
 */
using System;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Peripheral.Common;

namespace ZensaTia.Peripheral
{
    /// <summary>
    /// Settings of one scheduler row: the selected sampler mode, start channel and volume live in
    /// Internal; the vial number is set by the scheduler.
    /// </summary>
    public class Settings : NotifyPropertyChanged, IPeripheralSettings
    {
        public const string InternalPropertyName = "Internal";
        /// <summary>
        /// Created up front so StartChannel and Volume work on a new row. Internal must not be set
        /// to null, since both of them dereference it.
        /// </summary>
        private InternalSettings _internal = new InternalSettings();

        public Settings(IPeripheralDevice device)
        {
            Device = device;
        }

        public string ModeState { get; set; }
        public string AnalysisState { get; set; }

        public IPeripheralDevice Device { get; private set; }

        public int StartChannel
        {
            get { return Internal.StartChannel; }
            set { Internal.StartChannel = value; }
        }

        /// <summary>
        /// XmlSerializer leaves this out, so it is not kept when the settings are saved as XML.
        /// </summary>
        [XmlIgnore]
        public int VialNumber { get; set; }

        public double Volume
        {
            get { return Internal.Volume; }
            set { Internal.Volume = value; }
        }

        public double AnalysisTime { get; set; }

        public InternalSettings Internal
        {
            get { return _internal; }
            set { SetProperty(ref _internal, value, InternalPropertyName); }
        }
    }

    [Serializable]
    public class InternalSettings : NotifyPropertyChanged
    {
        public const string ModeIdPropertyName = "ModeId";
        public const string StartChannelPropertyName = "StartChannel";
        public const string VolumePropertyName = "Volume";
        private string _modeId;
        private int _startChannel;
        private double _volume;

        /// <summary>
        /// Id of the sampler mode (Device.Modes) run for this row.
        /// </summary>
        public string ModeId
        {
            get { return _modeId; }
            set { SetProperty(ref _modeId, value, ModeIdPropertyName); }
        }

        public int StartChannel
        {
            get { return _startChannel; }
            set { SetProperty(ref _startChannel, value, StartChannelPropertyName); }
        }

        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value, VolumePropertyName); }
        }
    }
}

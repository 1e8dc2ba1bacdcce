/*
 * Per-run settings for the autostart device, wrapping an InternalSettings object that holds the
 * channel, volume and work mode. StartChannel and Volume read and write through to it and raise
 * their own change notification, while AnalysisTime and VialNumber are stored here. WorkMode is
 * the enum that Device.Execute switches on, with display names resolved by ResourceEnumConverter.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.Helpers;

namespace Welnovel.Periphery.Autostart
{
    internal class Settings : NotifyPropertyChanged, IPeripheralSettings
    {
        public string VolumePropertyName = nameof(Volume);
        public string AnalysisTimePropertyName = nameof(AnalysisTime);
        public string InternalSettingsPropertyName = nameof(InternalSettings);

        public Settings(IPeripheralDevice device)
        {
            Device = device;
        }

        public string ModeState { get; set; }
        public string AnalysisState { get; set; }

        public IPeripheralDevice Device { get; private set; }

        

        public int StartChannel
        {
            get { return InternalSettings.StartChannel; }
            set
            {
                InternalSettings.StartChannel = value;
                RaisePropertyChanged(nameof(StartChannel));
            }
        }

        /// <summary>
        /// Marked XmlIgnore, so XmlSerializer leaves it out of saved settings.
        /// </summary>
        [XmlIgnore]
        public int VialNumber { get; set; }

        public double Volume
        {
            get { return InternalSettings.Volume; }
            set
            {
                // InternalSettings coerces bad values to 1, so the getter can return something
                // other than what was set; the notification fires either way.
                InternalSettings.Volume = value;
                RaisePropertyChanged(VolumePropertyName);
            }
        }

        private double _analysisTime;

        public double AnalysisTime
        {
            get { return _analysisTime; }
            set { SetProperty(ref _analysisTime, value, AnalysisTimePropertyName); }
        }

        private InternalSettings _internalSettings = new InternalSettings();

        public InternalSettings InternalSettings
        {
            get { return _internalSettings; }
            // Replacing the object changes what StartChannel and Volume return, but only the
            // InternalSettings name is notified.
            set { SetProperty(ref _internalSettings, value, InternalSettingsPropertyName); }
        }
    }

    [TypeConverter(typeof (Helpers.ResourceEnumConverter))]
    public enum WorkMode
    {
        Autostart,
        StartWaiting
    }
}

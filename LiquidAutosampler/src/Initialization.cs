/*
 * Holds status values read from the device for display. Each property stores what it is given and
 * raises PropertyChanged so a bound view refreshes. Unlike Configuration, it has no validation and
 * no serialization attributes, so any int or float is accepted as is.
 */
using System.ComponentModel;

namespace LiquidAutosampler
{
    /// <summary>
    /// What the sampler reported of itself (type, versions, syringe) and its current stage and
    /// error, as SamplerPlugin copies them from the device data; shown on the Initialization tab.
    /// </summary>
    public class Initialization : INotifyPropertyChanged
    {
        /// <summary>
        /// Each field holds the device's reported value unchanged. DeviceSyringeVolume is an int
        /// here, wider than the ushort that Configuration uses for the same name.
        /// </summary>
        private int _deviceType;
        private int _deviceStage;
        private int _deviceError;
        private int _deviceSyringeVolume;
        private float _deviceSyringeScaleLength;
        private int _deviceSoftVersion;
        private int _deviceBoardVersion;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so a subscriber removed between the test and the
            // call cannot leave a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Setters raise PropertyChanged on every assignment, even with an unchanged value, so each
        /// copy from the device data refreshes the view.
        /// </summary>
        public int DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; OnPropertyChanged("DeviceType"); }
        }

        public int DeviceStage
        {
            get { return _deviceStage; }
            set { _deviceStage = value; OnPropertyChanged("DeviceStage"); }
        }

        public int DeviceError
        {
            get { return _deviceError; }
            set { _deviceError = value; OnPropertyChanged("DeviceError"); }
        }

        public int DeviceSyringeVolume
        {
            get { return _deviceSyringeVolume; }
            set { _deviceSyringeVolume = value; OnPropertyChanged("DeviceSyringeVolume"); }
        }

        public float DeviceSyringeScaleLength
        {
            get { return _deviceSyringeScaleLength; }
            set { _deviceSyringeScaleLength = value; OnPropertyChanged("DeviceSyringeScaleLength"); }
        }

        public int DeviceSoftVersion
        {
            get { return _deviceSoftVersion; }
            set { _deviceSoftVersion = value; OnPropertyChanged("DeviceSoftVersion"); }
        }

        public int DeviceBoardVersion
        {
            get { return _deviceBoardVersion; }
            set { _deviceBoardVersion = value; OnPropertyChanged("DeviceBoardVersion"); }
        }
    }
}

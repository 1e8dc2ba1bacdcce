/*
 * Holds the serializable part of the autostart settings: the start channel, the volume and the
 * work mode, each raising change notification through SetProperty.
 */
using System;
using Welnovel.Panel.Peripheral.Common.Helpers;

namespace Welnovel.Periphery.Autostart
{
    [Serializable]
    public class InternalSettings : NotifyPropertyChanged
    {
        private int _startChannel;
        public string VolumePropertyName = nameof(Volume);
        public string WorkModePropertyName = nameof(WorkMode);
        private double _volume = 1d;
        private WorkMode _workMode;

        public int StartChannel
        {
            get { return _startChannel; }
            set { SetProperty(ref _startChannel, value); }
        }

        public double Volume
        {
            get { return _volume; }
            set
            {
                // Any zero, negative, NaN or infinite value is replaced by 1, the same as the
                // default, so 0 or -2.5 store 1 while 0.5 is kept.
                if ((value <= 0)
                    || double.IsNaN(value)
                    || double.IsInfinity(value)
                    || double.IsNegativeInfinity(value))
                    value = 1;
                SetProperty(ref _volume, value, VolumePropertyName);
            }
        }

        public WorkMode WorkMode
        {
            get { return _workMode; }
            set { SetProperty(ref _workMode, value, WorkModePropertyName); }
        }
    }
}

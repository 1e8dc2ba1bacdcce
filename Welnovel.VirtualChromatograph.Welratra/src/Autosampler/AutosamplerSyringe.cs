/*
 * Holds the syringe configuration block at 0x15D: the total step count, the volume and the washing
 * speed. Serialize moves them in that order through a StreamWrapper. Each setter reports changes
 * through PropertyChanged via Raise. The three values are marked ConfigParameter, and the address
 * and length IgnoreParameter.
 */
using Welnovel.VirtualChromatograph.Common.Attributes;
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    public class AutosamplerSyringe : IDevicePart, INotifyPropertyChanged
    {
        #region Fields

        private int _numberOfStepsOfTotalVolume;
        private float _volume;
        private int _washingSpeed;

        private const ushort Address = 0x15D;

        private const ushort AreaLength = 0x04;

        #endregion

        #region Props
        public event PropertyChangedEventHandler PropertyChanged;

        public void Serialize(StreamWrapper stream)
        {
            // The 32-bit step count plus the 16-bit volume and speed calls counts as 2 + 1 + 1 = 4
            // units, matching Length.
            stream.AsUInt32(() => NumberOfStepsOfTotalVolume, val => NumberOfStepsOfTotalVolume = val);
            // The volume uses the 16-bit float form with Consts.DecimalCoef (10) as its
            // coefficient, while the washing speed is a plain 16-bit integer.
            stream.AsFloat16(() => Volume, val => Volume = val, Consts.DecimalCoef);
            stream.AsUInt16(() => WashingSpeed, val => WashingSpeed = val);
        }
        
        [ConfigParameter]
        public int NumberOfStepsOfTotalVolume
        {
            get { return _numberOfStepsOfTotalVolume; }
            set { this.Raise(PropertyChanged, () => NumberOfStepsOfTotalVolume, value, ref _numberOfStepsOfTotalVolume); }
        }

        [ConfigParameter]
        public float Volume
        {
            get { return _volume; }
            set { this.Raise(PropertyChanged, () => Volume, value, ref _volume); }
        }

        [ConfigParameter]
        public int WashingSpeed
        {
            get { return _washingSpeed; }
            set { this.Raise(PropertyChanged, () => WashingSpeed, value, ref _washingSpeed); }
        }

        [IgnoreParameter]
        public ushort StartAddress => 0x15D;

        [IgnoreParameter]
        public ushort Length => 0x04;

        #endregion
    }
}

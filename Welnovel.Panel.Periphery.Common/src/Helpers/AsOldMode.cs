/*
 * Holds one autosampler mode as a flat set of notifying settings: vial range, volumes, speeds,
 * times, counts and the rinse method. Each instance gets a new identifier and the localized
 * default name, and AutosamplerHelper copies it to and from other objects by matching property
 * names. RinseTime and RinsePumpingCount are coupled to RinseType: each getter returns its stored
 * number only while its rinse type is active and reports 0 otherwise, and writing 0 to either one
 * switches RinseType.
 */
using System;
using Welnovel.Panel.Periphery.Common.Properties;

namespace Welnovel.Panel.Periphery.Common.Helpers
{
    [Serializable]
    public class AsOldMode : NotifyPropertyChanged
    {
        /// <summary>
        /// The "B" format gives a GUID in braces with hyphens, so every new mode starts with a
        /// distinct id.
        /// </summary>
        private string _modeId = Guid.NewGuid().ToString("B");
        private string _modeName = Resources.ModeName_Default;
        private byte _channel;
        private int _firstVial;
        private int _lastVial;
        private double _volume;
        private int _fillSpeed;
        private int _inputSpeed;
        private int _rinseTime;
        private int _injectionTime;
        private int _pumpingCount;
        private int _injectionsCount;
        private double _topAirVolume;
        private double _solventVolume;
        private double _middleAirVolume;
        private double _bottomAirVolume;
        private int _rinsePumpingCount;
        private double _rinseLinerVolume;
        private int _syringeType;
        private int _vialNumber;
        private int _processedInjectionsCount;
        private RinseType _rinseType;

        public string ModeId
        {
            get { return _modeId; }
            set { SetProperty(ref _modeId, value); }
        }
        public string ModeName
        {
            get { return _modeName; }
            set { SetProperty(ref _modeName, value); }
        }
        public byte Channel
        {
            get { return _channel; }
            set { SetProperty(ref _channel, value); }
        }
        public int FirstVial
        {
            get { return _firstVial; }
            set { SetProperty(ref _firstVial, value); }
        }
        public int LastVial
        {
            get { return _lastVial; }
            set { SetProperty(ref _lastVial, value); }
        }
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }
        public int FillSpeed
        {
            get { return _fillSpeed; }
            set { SetProperty(ref _fillSpeed, value); }
        }
        public int InputSpeed
        {
            get { return _inputSpeed; }
            set { SetProperty(ref _inputSpeed, value); }
        }
        public int RinseTime
        {
            // The stored value is kept while masked: under any other rinse type this reads 0, and
            // switching RinseType back to its default value makes the old number visible again.
            get { return RinseType == default(RinseType) ? _rinseTime : 0; }
            set
            {
                // Writing 0 sets RinseType to FromVials before the 0 is stored; nonzero writes
                // leave RinseType unchanged.
                if (value == 0)
                    RinseType = RinseType.FromVials;
                SetProperty(ref _rinseTime, value);
            }
        }
        public int InjectionTime
        {
            get { return _injectionTime; }
            set { SetProperty(ref _injectionTime, value); }
        }
        public int PumpingCount
        {
            get { return _pumpingCount; }
            set { SetProperty(ref _pumpingCount, value); }
        }
        public int InjectionsCount
        {
            get { return _injectionsCount; }
            set { SetProperty(ref _injectionsCount, value); }
        }
        public double TopAirVolume
        {
            get { return _topAirVolume; }
            set { SetProperty(ref _topAirVolume, value); }
        }
        public double SolventVolume
        {
            get { return _solventVolume; }
            set { SetProperty(ref _solventVolume, value); }
        }
        public double MiddleAirVolume
        {
            get { return _middleAirVolume; }
            set { SetProperty(ref _middleAirVolume, value); }
        }
        public double BottomAirVolume
        {
            get { return _bottomAirVolume; }
            set { SetProperty(ref _bottomAirVolume, value); }
        }
        public int RinsePumpingCount
        {
            // Reads 0 unless RinseType is FromVials; the stored count is kept for when it switches
            // back.
            get { return RinseType == Helpers.RinseType.FromVials ? _rinsePumpingCount : 0; }
            set
            {
                // Writing 0 here sets RinseType to FromAbove, so the outcome of zeroing both
                // counts depends on order: RinseTime = 0 then RinsePumpingCount = 0 ends on
                // FromAbove, and the reverse order ends on FromVials. A property-by-property copy
                // that sets these two and RinseType therefore ends on whichever write comes last.
                if (value == 0)
                    RinseType = RinseType.FromAbove;
                SetProperty(ref _rinsePumpingCount, value);
            }
        }
        public double RinseLinerVolume
        {
            get { return _rinseLinerVolume; }
            set { SetProperty(ref _rinseLinerVolume, value); }
        }
        public int SyringeType
        {
            get { return _syringeType; }
            set { SetProperty(ref _syringeType, value); }
        }
        public int VialNumber
        {
            get { return _vialNumber; }
            set { SetProperty(ref _vialNumber, value); }
        }
        public int ProcessedInjectionsCount
        {
            get { return _processedInjectionsCount; }
            set { SetProperty(ref _processedInjectionsCount, value); }
        }

        /// <summary>
        /// A plain store with no side effects; setting it after the two counts fixes the final
        /// rinse type regardless of their zero writes.
        /// </summary>
        public RinseType RinseType
        {
            get { return _rinseType; }
            set { SetProperty(ref _rinseType, value); }
        }
    }
}

/*
 * A permanent stage for drawing the sample. It holds the serialized volume, plunger speed, syringe
 * count, piston latency and vial depth, defaulting to 0.8, 20, 0, 30 and 24. Every value except
 * Volume passes bounds to SetProperty, and the stage reports StageType.Sampling.
 */
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    /// <summary>
    ///   Отбор пробы
    /// </summary>
    [DataContract]
    public class SamplingHS : Stage
    {
        public const string SpeedStr = "Speed";

        /// <summary>
        /// The speed limits are public so other code can use the same range the setter passes.
        /// </summary>
        public const double MinSpeed = 0.1;

        public const double MaxSpeed = 100;

        private int _syringeCount;

        private double _volume = 0.8;

        private double _speed = 20 ;

        private double _pistonLatency = 30;

        private int _vialDepth = 24;

        public SamplingHS()
        {
            Title = Properties.Resources.Sampling_Sampling_Отбор_пробы;
            IsPermanent = true;
        }

        [DataMember]
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value); }
        }

        [DataMember]
        public double Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value, SpeedStr, MinSpeed, MaxSpeed); }
        }

        [DataMember]
        public int SyringeCount
        {
            get { return _syringeCount; }
            set { SetProperty(ref _syringeCount, value, "SyringeCount", 0, 1000); }
        }

        [DataMember]
        public double PistonLatency
        {
            get { return _pistonLatency; }
            // The lower bound reuses MinSpeed, 0.1, while the upper bound is 600, matching the
            // other time limits.
            set { SetProperty(ref _pistonLatency, value, "PistonLatency", MinSpeed, 600); }
        }

        /// <summary>
        ///   Глубина погружения в виалу
        /// </summary>
        [DataMember]
        public int VialDepth
        {
            get { return _vialDepth; }
            // The default of 24 equals the upper bound, so a new stage starts at the deepest
            // allowed point in the vial.
            set { SetProperty(ref _vialDepth, value, "VialDepth", 0, 24); }
        }

        public override StageType StageType
        {
            get { return StageType.Sampling; }
        }
    }
}

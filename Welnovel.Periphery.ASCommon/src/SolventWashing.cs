/*
 * Holds the settings for washing with solvent: which wash vials to use, a volume, two speeds and a
 * repeat count. These are serialized and ordered for display. WashVialsValues lists the vials that
 * can be chosen from. It is neither serialized nor browsable, and it raises its own change
 * notification. Count alone is bounded, 0 to 100, and the stage reports itself as Host.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Welnovel.PeripheryPlugin.Common;


namespace Welnovel.Periphery.ASCommon
{
    public class SolventWashing : Stage
    {
        public SolventWashing()
        {
            Title = Properties.Resources.SolventWashing_SolventWashing_Промывка_растворителем;
        }

        public const string WashVialsStr = "WashVials";

        /// <summary>
        /// Each instance starts with its own array selecting vials A and B.
        /// </summary>
        private SpecialVials[] _washVials = { SpecialVials.A, SpecialVials.B };

        [PropertyOrder(10)]
        [DataMember]
        public SpecialVials[] WashVials
        {
            get { return _washVials; }
            set { SetProperty(ref _washVials, value, WashVialsStr); }
        }

        /// <summary>
        /// The choice set, A through D, is not a data member, so it is not serialized and resets to
        /// these four on each new instance.
        /// </summary>
        private SpecialVials[] _washVialsValues = {SpecialVials.A, SpecialVials.B, SpecialVials.C, SpecialVials.D};

        [Browsable(false)]
        public SpecialVials[] WashVialsValues
        {
            get { return _washVialsValues; }
            set
            {
                // The field is set directly rather than through SetProperty, so the change is
                // always raised even when the same array is assigned.
                _washVialsValues = value;
                OnPropertyChanged("WashVialsValues");
            }
        }

        public const string VolumeStr = "Volume";

        private double _volume = 5.0;

        [PropertyOrder(20)]
        [DataMember]
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value, VolumeStr); }
        }

        public const string SamplingSpeedStr = "SamplingSpeed";

        private int _samplingSpeed = 1;

        [PropertyOrder(30)]
        [DataMember]
        public int SamplingSpeed
        {
            get { return _samplingSpeed; }
            set { SetProperty(ref _samplingSpeed, value, SamplingSpeedStr); }
        }

        public const string SpeedStr = "Speed";

        private int _speed = 1;

        [PropertyOrder(40)]
        [DataMember]
        public int Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value, SpeedStr); }
        }

        public const string CountStr = "Count";

        private int _count = 1;

        [PropertyOrder(50)]
        [DataMember]
        public int Count
        {
            get { return _count; }
            // Count is limited to 0 through 100 by SetProperty.
            set { SetProperty(ref _count, value, CountStr, 0, 100); }
        }

        public override StageType StageType
        {
            get { return StageType.Host; }
        }
    }
}

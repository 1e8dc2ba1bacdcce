/*
 * Holds the settings for washing with the sample itself: a volume, a sampling speed, a speed and a
 * repeat count. Each is serialized and ordered for display. The stage reports itself as a Host
 * stage. Only Count passes bounds to SetProperty, 0 to 100. Volume and Speed use the same names
 * that BaseASMethod's volume and speed rules look up.
 */
using System.Runtime.Serialization;
using Welnovel.PeripheryPlugin.Common;


namespace Welnovel.Periphery.ASCommon
{
    public class SampleWashing : Stage
    {
        public SampleWashing()
        {
            Title = Properties.Resources.SampleWashing_SampleWashing_Промывка_пробой;
        }

        public const string VolumeStr = "Volume";

        private double _volume = 5.0;

        [PropertyOrder(10)]
        [DataMember]
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value, VolumeStr); }
        }

        public const string SamplingSpeedStr = "SamplingSpeed";

        private int _samplingSpeed = 1;

        [PropertyOrder(20)]
        [DataMember]
        public int SamplingSpeed
        {
            get { return _samplingSpeed; }
            set { SetProperty(ref _samplingSpeed, value, SamplingSpeedStr); }
        }

        public const string SpeedStr = "Speed";

        private int _speed = 1;

        [PropertyOrder(30)]
        [DataMember]
        public int Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value, SpeedStr); }
        }

        public const string CountStr = "Count";

        private int _count = 3;

        [PropertyOrder(40)]
        [DataMember]
        public int Count
        {
            get { return _count; }
            // Count is limited to 0 through 100 by SetProperty. The other setters pass no bounds
            // here.
            set { SetProperty(ref _count, value, CountStr, 0, 100); }
        }

        public override StageType StageType
        {
            get { return StageType.Host; }
        }
    }
}

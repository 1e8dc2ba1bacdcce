/*
 * Holds the settings of an air purge: a volume, a repeat count and a speed. Each is serialized as
 * a data member and given a display order. The stage reports itself as a Host stage. All three
 * setters go through Stage.SetProperty, and only Count also passes the bounds 0 and 100.
 */
using System.Runtime.Serialization;
using Welnovel.PeripheryPlugin.Common;


namespace Welnovel.Periphery.ASCommon
{
    public class AirWashing : Stage
    {
        public AirWashing()
        {
            Title = Properties.Resources.AirWashing_AirWashing_Продувка_воздухом;
        }

        /// <summary>
        /// These names are passed to SetProperty and match the VolumeStr and SpeedStr names that
        /// BaseASMethod uses to attach rules to a stage's Volume and Speed.
        /// </summary>
        public const string VolumeStr = "Volume";
        public const string SpeedStr = "Speed";

        private double _volume = 50.0;

        [PropertyOrder(10)]
        [DataMember]
        public double Volume
        {
            get { return _volume; }
            set { SetProperty(ref _volume, value, VolumeStr); }
        }

        private int _count = 5;

        [PropertyOrder(20)]
        [DataMember]
        public int Count
        {
            get { return _count; }
            // Count alone passes 0 and 100 to SetProperty, the same pair that SampleWashing and
            // SolventWashing use for their Count.
            set { SetProperty(ref _count, value, "Count", 0, 100); }
        }

        private int _speed = 9;

        [PropertyOrder(30)]
        [DataMember]
        public int Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value, SpeedStr); }
        }

        public override StageType StageType
        {
            get { return StageType.Host; }
        }
    }
}

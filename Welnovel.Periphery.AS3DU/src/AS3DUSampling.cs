/*
 * Extends the sampling step with a serializable StrokeVolume (double) and SinkSpeed (int). The
 * constructor sets Speed and SinkSpeed to 300 and Count to 5, and leaves StrokeVolume at 0. Both
 * new values change through SetProperty with their name constants.
 */
namespace Welnovel.Periphery.AS3DU
{
    using System.Runtime.Serialization;
    using Welnovel.PeripheryPlugin.Common;
    using Welnovel.Periphery.ASCommon;

    public class AS3DUSampling : Sampling
    {
        public const string StrokeVolumeStr = "StrokeVolume";

        public const string SinkSpeedStr = "SinkSpeed";

        private double _strokeVolume;
        private int _sinkSpeed;

        public AS3DUSampling()
        {
            Speed = 300;
            // This is assigned through the property, so the default goes through SetProperty just
            // like a later edit.
            SinkSpeed = 300;
            // Count is inherited, and 5 is this step's starting value for it.
            Count = 5;
        }

        [PropertyOrder(5)]
        [DataMember]
        public double StrokeVolume
        {
            get
            {
                return _strokeVolume;
            }

            set
            {
                SetProperty(ref _strokeVolume, value, StrokeVolumeStr);
            }
        }

        [PropertyOrder(16)]
        [DataMember]
        public int SinkSpeed
        {
            get
            {
                return _sinkSpeed;
            }

            set
            {
                SetProperty(ref _sinkSpeed, value, SinkSpeedStr);
            }
        }
    }
}

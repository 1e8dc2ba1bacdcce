/*
 * Sample-washing method for this device with Speed and SamplingSpeed of 300 and an added
 * serialized FillVolume that starts at 80.
 */
using Welnovel.PeripheryPlugin.Common;
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    public class AS24SampleWashing : SampleWashing
    {
        public const string FillVolumeStr = "FillVolume";
        private double _filVolume = 80d;

        public AS24SampleWashing()
        {
            Speed = 300;
            SamplingSpeed = 300;
        }

        [PropertyOrder(31), DataMember]
        public double FillVolume
        {
            get => _filVolume;
            set => SetProperty(ref _filVolume, value, FillVolumeStr);
        }
    }
}

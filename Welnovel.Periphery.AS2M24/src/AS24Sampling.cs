/*
 * Sampling method for this device: the constructor sets Speed to 300 and Count to 5, and it adds a
 * serialized FillVolume, ordered 16 among the properties, that stays 0 until set.
 */
using Welnovel.PeripheryPlugin.Common;
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    /// <summary>
    /// Метод пробоподготовки для AS2M24 с отбором пробы ("Отбор пробы")
    /// </summary>
    public class AS24Sampling:Sampling
    {
        public const string FillVolumeStr = "FillVolume";
        private double _fillVolume;

        public AS24Sampling()
        {
            Speed = 300;
            Count = 5;
        }

        [PropertyOrder(16), DataMember]
        public double FillVolume
        {
            get => _fillVolume;
            set => SetProperty(ref _fillVolume, value, FillVolumeStr);
        }
    }
}

/*
 * Split-dose injection method for this device: the constructor sets Speed to 300, and it adds a
 * serialized FinalVolume marked ReadOnly, so a property editor that honours that attribute shows
 * it but does not let it be edited.
 */
using Welnovel.PeripheryPlugin.Common;
using System.ComponentModel;
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    /// <summary>
    /// Метод пробоподготовки для AS2M24 с дробленным вводом пробы ("Дробление дозы")
    /// </summary>
    public class AS24InjectionBig : InjectionBig
    {
        public AS24InjectionBig()
        {
            Speed = 300;
        }

        public const string FinalVolumeStr = "FinalVolume";
        private double _finalVolume;

        [PropertyOrder(60), ReadOnly(true), DataMember]
        public double FinalVolume
        {
            get => _finalVolume;
            set => SetProperty(ref _finalVolume, value, FinalVolumeStr);
        }
    }
}

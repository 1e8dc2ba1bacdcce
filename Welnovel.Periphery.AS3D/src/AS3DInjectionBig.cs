/*
 * A large-injection variant that adds a serialized FinalVolume value. Its IsUnknown override
 * always returns true.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Welnovel.Periphery.AS3D
{
    public class AS3DInjectionBig : InjectionBig
    {
        public const string FinalVolumeStr = "FinalVolume";

        private double _finalVolume;
        /// <summary>
        /// ReadOnly(true) marks the property read-only only to component-model consumers such as
        /// property grids. Code can still assign it through the setter.
        /// </summary>
        [PropertyOrder(100)]
        [ReadOnly(true)]
        [DataMember]
        public double FinalVolume
        {
            get { return _finalVolume; }
            set { SetProperty(ref _finalVolume, value, FinalVolumeStr); }
        }

        public override bool IsUnknown { get{ return true; } }
    }
}

/*
 * Extends the AS3DU configuration with a hardware-start flag that is serialized as a data member
 * and raises change notification through SetProperty.
 */
using System.Runtime.Serialization;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS3DU2
{
    [DataContract]
    public class AS3DUConfig : AS3DU.AS3DUConfig
    {
        public AS3DUConfig(Syringes syringes) : base(syringes)
        {
        }

        private bool isHardwareStart;

        [DataMember]
        public bool IsHardwareStart
        {
            get { return isHardwareStart; }
            set { SetProperty(ref isHardwareStart, value); }
        }
    }
}

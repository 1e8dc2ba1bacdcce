/*
 * Serializable configuration of the 18-vial autosampler: the constructor sets the type, 18 vials
 * and 2 wash vials, and IsSpecialEdition20 switches the compiler and method to the extended vial
 * set.
 */
using System.Runtime.Serialization;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M18
{
    [DataContract]
    public class AS18Config : Periphery.AS2M.AS2Config
    {
        private bool _isSpecialEdition20;

        public AS18Config(Syringes syringes) : base(syringes)
        {
            ASType = ASType.AS2M18;
            MaxVialNumber = 18;
            CountWashVials = 2;
        }

        [DataMember]
        public int CountWashVials { get; set; }

        [DataMember]
        public bool IsSpecialEdition20
        {
            get { return _isSpecialEdition20; }
            set
            {
                SetProperty(ref _isSpecialEdition20, value, "IsSpecialEdition20");
            }
        }
    }
}

/*
 * Binds the AS18 method, sample preparation and config to the shared settings base, and adds
 * Use4SlivVial to the common parameters. The compiler reads Use4SlivVial outside the special
 * edition, and AS18Method's rule can force it false.
 */
using System.Runtime.Serialization;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M18
{
    public class AS18Settings : ASSettingsBase<AS18Method, AS18SamplePreparation, AS18Config>
    {
        public AS18Settings(ASMethodStorage<AS18Method> storage, ASMethodStorage<AS18SamplePreparation> spStorage)
            : base(storage, spStorage)
        {
        }
    }

    public class AS18CommonParameters : CommonParameters
    {
        private bool _use4SlivVial;

        [PropertyOrder(100)]
        [DataMember]
        public bool Use4SlivVial
        {
            get { return _use4SlivVial; }
            set
            {
                SetProperty(ref _use4SlivVial, value, "Use4SlivVial");
            }
        }
    }
}

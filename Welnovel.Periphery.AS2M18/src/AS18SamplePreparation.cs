/*
 * Sample preparation typed to AS18Config, adding nothing to its base.
 */
using System.Runtime.Serialization;
using Welnovel.Periphery.AS2M;

namespace Welnovel.Periphery.AS2M18
{
    [DataContract]
    public class AS18SamplePreparation : AS2SamplePreparationBase<AS18Config>
    {
    }
}

/*
 * Defines a header packet whose byte-typed Id is serialized through the wrapper as a single byte.
 */
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PassiveDevices.PyrolyticEvaporator
{
    public class SelfHeaderPacket : HeaderPacket<byte>
    {
        public override void Serialize(Wrapper wrapper)
        {
            // The getter and setter lambdas let the wrapper read Id or assign it.
            wrapper.AsByte(() => Id, b => Id = b);
        }
    }
}

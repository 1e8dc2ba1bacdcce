/*
 * Gives the inherited syringe sampling step a default Speed of 300.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.ASCommon;

    public class AS3DUAirSyringeSampling : AirSyringeSampling
    {
        public AS3DUAirSyringeSampling()
        {
            Speed = 300;
        }
    }
}

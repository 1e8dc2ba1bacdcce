/*
 * Gives the inherited washing step a default Speed of 300.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.ASCommon;

    public class AS3DUAirWashing : AirWashing
    {
        public AS3DUAirWashing()
        {
            Speed = 300;
        }
    }
}

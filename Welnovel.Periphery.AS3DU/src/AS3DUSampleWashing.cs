/*
 * Gives the inherited sample washing step default Speed and SamplingSpeed values of 300.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.ASCommon;

    public class AS3DUSampleWashing : SampleWashing
    {
        public AS3DUSampleWashing()
        {
            Speed = 300;
            SamplingSpeed = 300;
        }
    }
}

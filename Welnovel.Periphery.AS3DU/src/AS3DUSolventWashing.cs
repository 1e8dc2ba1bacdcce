/*
 * Gives the inherited solvent washing step default Speed and SamplingSpeed values of 300.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.ASCommon;

    public class AS3DUSolventWashing : SolventWashing
    {
        public AS3DUSolventWashing()
        {
            Speed = 300;
            SamplingSpeed = 300;
        }
    }
}

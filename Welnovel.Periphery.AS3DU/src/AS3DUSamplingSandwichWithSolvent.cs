/*
 * Gives the inherited sandwich-with-solvent sampling step a default Speed of 300.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.ASCommon;

    public class AS3DUSamplingSandwichWithSolvent : SamplingSandwichWithSolvent
    {
        public AS3DUSamplingSandwichWithSolvent()
        {
            Speed = 300;
        }
    }
}

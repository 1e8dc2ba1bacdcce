/*
 * Gives the inherited sandwich-with-standard sampling step a default Speed of 300.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.ASCommon;

    public class AS3DUSamplingSandwichWithStandart : SamplingSandwichWithStandart
    {
        public AS3DUSamplingSandwichWithStandart()
        {
            Speed = 300;
        }
    }
}

/*
 * Gives the inherited sandwich sampling step a default Speed of 300.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.ASCommon;

    public class AS3DUSamplingSandwich : SamplingSandwich
    {
        public AS3DUSamplingSandwich()
        {
            Speed = 300;
        }
    }
}

/*
 * Specializes SamplingSandwichWithStandart by setting its inherited Speed to 300 in the
 * constructor.
 */
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    public class AS24SamplingSandwichWithStandart : SamplingSandwichWithStandart
    {
        public AS24SamplingSandwichWithStandart()
        {
            Speed = 300;
        }
    }
}

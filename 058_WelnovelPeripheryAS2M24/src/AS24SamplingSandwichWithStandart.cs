using System.ComponentModel;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    public class AS24SamplingSandwichWithStandart : SamplingSandwichWithStandart
    {
        public AS24SamplingSandwichWithStandart()
        {
            Speed = 300;
        }

        /// <summary>
        /// The total includes the standard volume. It is hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public override double SumVolume => base.SumVolume + StandartVolume;
    }
}

/*
 * Sets the fixed defaults for this autosampler type: its type tag, a 14-vial limit, one evaporator
 * and five PP constants.
 */
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.AS2M
{
    public class AS2Config : BaseASConfig
    {
        public AS2Config(Syringes syringes) : base(syringes)
        {
            ASType = ASType.AS2M;

            MaxVialNumber = 14;
            EvaporatorsCount = 1;

            PP3 = 0.274;
            PP4 = 0.314;
            PP5 = 76.3;
            PP6 = 18.0;
            PP7 = 77.27;
        }
    }
}

/*
 * Gives the inherited large injection step a default Speed of 300.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.AS3D;

    public class AS3DUInjectionBig : AS3DInjectionBig
    {
        public AS3DUInjectionBig()
        {
            Speed = 300;
        }
    }
}

/*
 * Gives the inherited injection step a default Speed of 300.
 */
namespace Welnovel.Periphery.AS3DU
{
    using Welnovel.Periphery.AS3D;

    public class AS3DUInjection : AS3DInjection
    {
        public AS3DUInjection()
        {
            Speed = 300;
        }
    }
}

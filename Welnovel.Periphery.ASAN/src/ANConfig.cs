/*
 * Sets this device's allowed vial numbers to the range 6 through 30.
 */
using Welnovel.Periphery.ASHS;

namespace Welnovel.Periphery.ASAN
{
    public class ANConfig : HSConfig
    {
        public ANConfig()
        {
            MinVialNumber = 6;
            MaxVialNumber = 30;
        }
    }
}

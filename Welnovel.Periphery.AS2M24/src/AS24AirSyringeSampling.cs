using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    /// <summary>
    /// Метод пробоподготовки для AS2M24 с отбором воздуха ("Отбор воздуха в шприц")
    /// </summary>
    public class AS24AirSyringeSampling : AirSyringeSampling
    {
        /// <summary>
        /// The only change from the base class is the default syringe speed of 300.
        /// </summary>
        public AS24AirSyringeSampling()
        {
            Speed = 300;
        }
    }
}

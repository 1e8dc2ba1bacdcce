/*
 * Sets the default Speed of the base air-washing method to 300 for this device.
 */
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    /// <summary>
    /// Метод Отдувка иглы
    /// </summary>
    public class  AS24AirWashing : AirWashing
    {
        public AS24AirWashing()
        {
            Speed = 300;
        }
    }
}

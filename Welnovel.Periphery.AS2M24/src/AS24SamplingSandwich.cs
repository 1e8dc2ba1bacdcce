using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    /// <summary>
    /// Метод пробоподготовки для AS2M24 с бутербродом из пробы и воздуха ("Отбор пробы в бутерброд")
    /// </summary>
    public class AS24SamplingSandwich: SamplingSandwich
    {
        /// <summary>
        /// The only change from the base class is the default syringe speed of 300.
        /// </summary>
        public AS24SamplingSandwich()
        {
            Speed = 300;
        }
    }
}

using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    /// <summary>
    /// Метод пробоподготовки для AS2M24 с введением пробы ("Ввод пробы")
    /// </summary>
    public class AS24Injection:Injection
    {
        /// <summary>
        /// The only change from the base class is the default syringe speed of 300.
        /// </summary>
        public AS24Injection()
        {
            Speed = 300;
        }
    }
}

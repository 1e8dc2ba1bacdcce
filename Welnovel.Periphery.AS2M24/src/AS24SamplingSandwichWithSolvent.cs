using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;

namespace Welnovel.Periphery.AS2M24
{
    /// <summary>
    /// Метод пробоподготовки для AS2M24 с бутербродом из пробы, 
    /// растворителя и воздуха ("Отбор пробы с растворителем")
    /// </summary>
    public class AS24SamplingSandwichWithSolvent: SamplingSandwichWithSolvent  
    {
        /// <summary>
        /// The only change from the base class is the default syringe speed of 300.
        /// </summary>
        public AS24SamplingSandwichWithSolvent()
        {
            Speed = 300;
        }
    }
}

using Welnovel.Periphery.AS3D;
using Welnovel.Periphery.ASCommon;

using Welnovel.Periphery.AS3DU;

namespace Welnovel.Periphery.AS3DU2
{
    /// <summary>
    /// Предствляет отбор на котором не действуют системные ограничения.
    /// </summary>
    public class AS3DU2InjectionDouble : AS3DInjectionDouble
    {
        /// <summary>
        /// Инициализирует новый экземпляр отбора 
        /// установив стандартные значения по умолчанию для отбора.
        /// </summary>
        public AS3DU2InjectionDouble()
        {
            // Default speed for a newly created double injection; the base constructor runs first,
            // so this value replaces whatever the base set.
            Speed = 300;
        }
    }
}

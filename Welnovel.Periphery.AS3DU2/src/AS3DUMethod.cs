using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS3D;
using Welnovel.Periphery.AS3DU;
using Welnovel.Periphery.ASCommon;
using System.Linq.Expressions;

namespace Welnovel.Periphery.AS3DU2
{
    /// <summary>
    /// Класс реализующий метод в AS3DU 2 
    /// с расширенным набором команд для конфигурирования и управления автоматом.
    /// </summary>
    public class AS3DUMethod : AS3DU.AS3DUMethod
    {
        /// <summary>
        /// Метод определяющий правиле парсинга командной строки.
        /// </summary>
        protected override void AddRules()
        {
            // Only the base parsing rules are registered, so this method accepts the base command
            // set and adds no rules of its own.
            AddBaseRules();
        }

        /// <summary>
        /// Создает экземпляр 'пустого' отбора.
        /// </summary>
        /// <returns></returns>
        protected override AS3DInjectionDouble CreateInjectionDouble()
        {
            // Empty injections are created as the AS3DU2 type, so new double injections start with
            // its default speed.
            return new AS3DU2InjectionDouble();
        }
    }
}

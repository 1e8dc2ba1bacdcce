using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Common;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.AS2M18;
using Welnovel.Periphery.AS2M24;
using Welnovel.Periphery.ASCommon;

using Welnovel.Periphery.AS3DU;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Periphery.AS3D;

namespace Welnovel.Periphery.AS3DU2
{
    /// <summary>
    /// Настройки механизма для автоматизированного управления методами работы с AS3DU 2.
    /// </summary>
    public class AS3DUSettings : AS3DUSettingsBase<AS3DUMethod, AS3DUSamplePreparation>
    {
        /// <summary>
        /// Инициализирует новый объект;
        /// <para>для чтения/сохранения методов в файле на диске и ведения 'кэша' 
        /// уже считанных методик.</para>
        /// <para>а также объект для чтения/сохранения методов пробоподготовки в файле на диске и ведения 'кэша' 
        /// уже считанных методик.</para>
        /// </summary>
        /// <param name="storage">Объект для чтения/сохранения методов в файле на диске.</param>
        /// <param name="spStorage">
        /// Объект для чтения/сохранения методов пробоподготовки в файле на диске.
        /// </param>
        public AS3DUSettings(ASMethodStorage<AS3DUMethod> storage,
                             ASMethodStorage<AS3DUSamplePreparation> spStorage)
            : base(storage, spStorage)
        {
        }
    }
}

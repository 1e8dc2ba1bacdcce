using System.Collections.Generic;
using System.Timers;

namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Описание конфигурации. xNS и MethodName нужны только для контекста плагина, 
    /// параметры извлекаются из GetParametersList.
    /// </summary>
    public interface IPalJob
    {
        /// <summary>
        /// Пространство имён (версия) скрипта.
        /// </summary>
        string xNS { get; set; }

        /// <summary>
        /// Название метода задачи.
        /// </summary>
        string MethodName { get; set; }

        /// <summary>
        /// Список параметров задачи.
        /// </summary>
        List<PalMethodParameter> Parameters { get; set; }
    }
}

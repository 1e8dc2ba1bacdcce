using System;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Расширенный интерфейс для Endpoint для валидации входных данных и возможности блокировки/разблокировки сложных настроек
    /// По умолчанию не реализуется. Можно не использовать.
    /// </summary>
    [Obsolete("Do not use this interface")]
    public interface IPluginUserControl
    {
        bool IsExpertMode { get; set; }
        /// <summary>
        /// Both members are settable, so the host can assign the callback after construction.
        /// </summary>
        Action<bool> FreezeExpertMode { get; set; }
    }
}

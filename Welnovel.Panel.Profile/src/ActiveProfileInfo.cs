using System;

namespace Welnovel.Panel.Profile
{
    /// <summary>
    /// Информация об активном профиле
    /// </summary>
    public class ActiveProfileInfo
    {

        /// <summary>
        /// Время последнего обновления
        /// </summary>
        public DateTime LastTick { get; set; }

        /// <summary>
        /// Идентификатор процесса
        /// </summary>
        public int ProcessId { get; set; }
    }
}

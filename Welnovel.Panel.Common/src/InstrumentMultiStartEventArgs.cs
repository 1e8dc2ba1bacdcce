using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.Common
{
    using System;

    /// <summary>
    /// Параметры события изменения стадии на приборе.
    /// </summary>
    public class InstrumentMultiStartEventArgs : EventArgs
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="InstrumentMultiStartEventArgs"/>.
        /// </summary>
        public InstrumentMultiStartEventArgs()
        {
            
        }

        /// <summary>
        /// Получает номер канала, с которого началось изменение стадии.
        /// </summary>
        /// <value>Номер канала, с которого началось изменение стадии.</value>
        public int StartChannel { get; set; }
    }
}

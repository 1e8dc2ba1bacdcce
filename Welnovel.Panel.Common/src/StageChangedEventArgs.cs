using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.Common
{
    using System;

    /// <summary>
    /// Параметры события изменения стадии на приборе.
    /// </summary>
    public class StageChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="StageChangedEventArgs"/>.
        /// </summary>
        /// <param name="startChannel">Номер канала, с которого началось изменение.</param>
        /// <param name="oldStage">Старая стадия.</param>
        /// <param name="newStage">Новая стадия.</param>
        public StageChangedEventArgs(int startChannel, InstrumentStage oldStage, InstrumentStage newStage)
        {
            // StartChannel records which channel the stage change began on; the stages are stored
            // as given, with no check that they differ.
            StartChannel = startChannel;
            OldStage = oldStage;
            NewStage = newStage;
        }

        /// <summary>
        /// Получает номер канала, с которого началось изменение стадии.
        /// </summary>
        /// <value>Номер канала, с которого началось изменение стадии.</value>
        public int StartChannel { get; private set; }

        /// <summary>
        /// Получает старую стадию.
        /// </summary>
        /// <value>Старая стадия.</value>
        public InstrumentStage OldStage { get; private set; }

        /// <summary>
        /// Получает новую стадию.
        /// </summary>
        /// <value>Новая стадия.</value>
        public InstrumentStage NewStage { get; private set; }
    }
}

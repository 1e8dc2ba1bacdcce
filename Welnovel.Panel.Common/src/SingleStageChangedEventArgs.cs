using Welnovel.Panel.Common.Primitives;

namespace Welnovel.Panel.Common
{
    using System;

    /// <summary>
    /// Параметры события изменения стадии на приборе.
    /// </summary>
    public class SingleStageChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SingleStageChangedEventArgs"/>.
        /// </summary>
        /// <param name="oldStages">Старая стадия.</param>
        /// <param name="newStages">Новая стадия.</param>
        public SingleStageChangedEventArgs( InstrumentStage oldStages, InstrumentStage newStages)
        {
            // Both stages are stored as given; no channel is recorded, unlike
            // StageChangedEventArgs.
            OldStage = oldStages;
            NewStage = newStages;
        }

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

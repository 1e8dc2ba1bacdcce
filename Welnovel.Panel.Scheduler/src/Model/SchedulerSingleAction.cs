using Welnovel.Panel.Plugin.Common;
using Welnovel.Panel.Scheduler.Tasks.Analysis;

namespace Welnovel.Panel.Scheduler.Model
{
    /// <summary>
    /// Одиночное действие планировщика.
    /// </summary>
    public abstract class SchedulerSingleAction : SchedulerElement, IPluginMetadata
    {
        /// <summary>
        /// Id, Name and Icon satisfy IPluginMetadata, letting actions be found and shown like
        /// plugins.
        /// </summary>
        public abstract string Id { get; }

        public abstract string Name { get; }

        public abstract string Icon { get; }

        /// <summary>
        /// Количество повторов выполнения задачи по циклу.
        /// </summary>
        public abstract int CyclesCount { get; }

        /// <summary>
        /// Returns a new action to use in a task.
        /// </summary>
        public abstract SchedulerSingleAction CreateInstance();

        /// <summary>
        /// Инициализация.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Предпросмотр действия и побочного влияния на задачу.
        /// </summary>
        /// <param name="stepIndex">Индекс текущего цикла.</param>
        /// <param name="anlTask">Задача, к которой применяется плагин.</param>
        public abstract string CycleStepPreview(int stepIndex, AnalysisTask anlTask);

        /// <summary>
        /// Событие для применения действия для задачи.
        /// </summary>
        /// <param name="stepIndex">Индекс текущего цикла.</param>
        /// <param name="anlTask">Задача, к которой применяется плагин.</param>
        public abstract void CycleStepFinished(int stepIndex, AnalysisTask anlTask);
    }
}

namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Этап получения анализа.
    /// </summary>
    public interface IPanelStage
    {
        /// <summary>
        /// Имя этапа анализа. Используется для отображения.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Статус, который отображается под именем кнопки при запуске этапа.
        /// </summary>
        string Status { get; }

        /// <summary>
        /// ID этапа, если есть.
        /// </summary>
        string StageId { get; }
    }
}

namespace Welnovel.PeripheryPlugin.Common.UI
{
    /// <summary>
    /// Интерфейс для компонентов, реагирующих на смену стадии
    /// </summary>
    public interface IStageControl
    {
        /// <summary>
        /// Установка стадии
        /// </summary>
        void SetStage(object stage);
    }
}

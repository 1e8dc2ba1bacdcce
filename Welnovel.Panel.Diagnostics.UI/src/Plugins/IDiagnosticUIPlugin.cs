namespace Welnovel.Panel.Diagnostics.UI.Plugins
{
    /// <summary>
    /// Контракт для плагинов.
    /// </summary>
    public interface IDiagnosticUIPlugin
    {
        /// <summary>
        /// <see cref="DiagnosticParam.Id"/>.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Создаёт экземпляр контрола для отображения диагностического параметра.
        /// </summary>
        /// <returns>Создаёт экземпляр контрола для отображения диагностического параметра.</returns>
        System.Windows.FrameworkElement GetControl();
    }
}

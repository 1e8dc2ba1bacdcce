namespace Welnovel.Panel.Diagnostics.UI.Plugins
{
    /// <summary>
    /// Контрол отображения ошибки <see cref="AnalysisNotRunningParam"/>.
    /// </summary>
    /// <remarks>Это не плагин. Это обманка. Вывод ошибки <see cref="InstrumentNotReadyUIPlugin"/></remarks>
    public class AnalysisNotRunningUIPlugin : IDiagnosticUIPlugin
    {
        /// <summary>
        /// This plain class is found by the manager like any plugin, so this Id maps to the
        /// not-ready control.
        /// </summary>
        public string Id
        {
            get { return "AnalysisNotRunningParam"; }
        }

        public System.Windows.FrameworkElement GetControl()
        {
            // The not-ready control is reused here, so both ids show the same display.
            return new InstrumentNotReadyUIPlugin();
        }
    }
}

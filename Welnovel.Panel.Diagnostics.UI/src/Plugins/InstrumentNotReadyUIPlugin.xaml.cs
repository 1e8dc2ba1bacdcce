/*
 * Serves as both the control that shows the instrument-not-ready parameter and its plugin.
 * AnalysisNotRunningUIPlugin also returns this control type, so it displays two parameter ids.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace Welnovel.Panel.Diagnostics.UI.Plugins
{
    /// <summary>
    /// Interaction logic for InstrumentNotReadyUIPlugin.xaml
    /// </summary>
    public partial class InstrumentNotReadyUIPlugin : UserControl, IDiagnosticUIPlugin
    {
        public InstrumentNotReadyUIPlugin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// <see cref="DiagnosticParam.Id"/>.
        /// </summary>
        public string Id
        {
            get { return "InstrumentNotReadyParam"; }
        }


        public System.Windows.FrameworkElement GetControl()
        {
            // Each call returns a new control, so every place that displays the parameter gets its
            // own element.
            return new InstrumentNotReadyUIPlugin();
        }
    }
}

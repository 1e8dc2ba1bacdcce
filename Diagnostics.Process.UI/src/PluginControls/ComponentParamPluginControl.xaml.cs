/*
 * Editor control for component diagnostic parameters. It registers under
 * ComponentDiagnosticParam.ID, so the plugin lookup pairs it with that parameter type.
 */
using System.Windows;
using System.Windows.Controls;
using Diagnostics.Process.Model;
using Diagnostics.Process.UI.Plugins;
using Welnovel.Chromatogram.Model;

namespace Diagnostics.Process.UI.PluginControls
{
    public partial class ComponentParamPluginControl : UserControl, IDiagnosticUIPlugin
    {
        public ComponentParamPluginControl()
        {
            InitializeComponent();
        }

        #region Implementation of IDiagnosticUIPlugin

        public string Id => ComponentDiagnosticParam.ID;

        /// <summary>
        /// The chromatogram is not used, and each call returns a new control.
        /// </summary>
        public FrameworkElement GetControl(Chromatogram chromatogram)
        {
            return new ComponentParamPluginControl();
        }

        #endregion
    }
}

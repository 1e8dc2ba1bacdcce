/*
 * Serves as both the control that shows the instrument connection parameter and its plugin. The
 * instance that the plugin manager creates answers the Id lookup, and GetControl builds the
 * control.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace Welnovel.Panel.Diagnostics.UI.Plugins
{
    /// <summary>
    /// Interaction logic for InstrumentConnectionUIPlugin.xaml
    /// </summary>
    public partial class InstrumentConnectionUIPlugin : UserControl, IDiagnosticUIPlugin
    {
        public InstrumentConnectionUIPlugin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// <see cref="DiagnosticParam.Id"/>.
        /// </summary>
        public string Id
        {
            get { return "InstrumentConnectionParam"; }
        }

        public System.Windows.FrameworkElement GetControl()
        {
            // Each call returns a new control, because a WPF element can have only one parent at a
            // time.
            return new InstrumentConnectionUIPlugin();
        }
    }
}

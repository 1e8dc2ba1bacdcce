using System.Windows.Controls;

namespace Welnovel.Periphery.TDS2.UI.Controls
{
    /// <summary>
    /// Editing control of the scheduler's TDS mode column (PluginUi.GetColumnsControl).
    /// </summary>
    public partial class ModeColumnEditorControl : UserControl
    {
        public ModeColumnEditorControl()
        {
            InitializeComponent();
        }
    }
}

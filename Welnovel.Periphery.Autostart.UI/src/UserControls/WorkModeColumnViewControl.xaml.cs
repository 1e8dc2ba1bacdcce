using System.Windows.Controls;

namespace Welnovel.Periphery.Autostart.UI.UserControls
{
    /// <summary>
    /// Режим работы строки планировщика (только просмотр).
    /// </summary>
    public partial class WorkModeColumnViewControl : UserControl
    {
        public WorkModeColumnViewControl()
        {
            InitializeComponent();
        }
    }
}

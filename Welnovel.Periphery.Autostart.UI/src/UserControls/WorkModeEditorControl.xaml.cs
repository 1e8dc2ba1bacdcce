using System;
using System.Windows.Controls;

namespace Welnovel.Periphery.Autostart.UI.UserControls
{
    /// <summary>
    /// Выбор режима работы строки планировщика.
    /// </summary>
    public partial class WorkModeEditorControl : UserControl
    {
        public WorkModeEditorControl()
        {
            InitializeComponent();
            // Enum.GetValues lists every WorkMode member sorted by value, so new members appear
            // without any change here.
            CmbWorkMode.ItemsSource = Enum.GetValues(typeof(WorkMode));
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Chromatogram.FormulaCalculator.Process.UI
{
    /// <summary>
    /// Editor of the formula calculator settings: the repeat count and the ten formulas.
    /// </summary>
    public partial class ProcessEdit : UserControl
    {
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(
            "Settings", typeof(Settings), typeof(ProcessEdit), new PropertyMetadata(null));

        public ProcessEdit()
        {
            InitializeComponent();
        }

        public Settings Settings
        {
            get { return (Settings)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }
    }
}

/*
 * Dialog that collects a password and two reset choices; Accept sets DialogResult to true, and the
 * caller reads Password and the counter flags afterwards.
 */
using System.Windows;

namespace LiquidAutosampler.Controls
{
    /// <summary>
    /// Interaction logic for ResetWindow.xaml
    /// </summary>
    public partial class ResetWindow
    {
        public ResetWindow()
        {
            InitializeComponent();
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public string Password { get { return PasswordBox.Text; } }

        public bool SyringeCounterReset
        {
            // An indeterminate check box counts as not selected.
            get { return SyringeResourceCounter.IsChecked != null && SyringeResourceCounter.IsChecked.Value; }
        }

        public bool TapCounterReset
        {
            get { return TapResourceCounter.IsChecked != null && TapResourceCounter.IsChecked.Value; }
        }
    }
}

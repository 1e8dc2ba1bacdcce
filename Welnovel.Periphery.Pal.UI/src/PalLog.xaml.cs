namespace Welnovel.Periphery.Pal.UI
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PalLog.xaml
    /// </summary>
    public partial class PalLog : UserControl
    {
        /// <summary>
        /// Event log view; the content comes entirely from the XAML.
        /// </summary>
        public PalLog()
        {
            this.InitializeComponent();
        }
    }
}

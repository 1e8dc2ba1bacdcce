#region references


#endregion

namespace Welnovel.Analytic31.UserControls.Controls.ConnectionControls
{
    /// <summary>
    /// Interaction logic for DeviceButton.xaml
    /// </summary>
    public partial class DeviceButton
    {
        /// <summary>
        /// Builds the button defined in the markup.
        /// </summary>
        public DeviceButton()
        {
            InitializeComponent();
        }
    }
}

/*
 * Hosts a connection settings editor that exposes a ConnectionSettings object as a dependency
 * property, so the owning view can bind or assign the object and the XAML edits its members.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Interaction logic for ConnectionProjectSettingsSetup.xaml
    /// </summary>
    public partial class ConnectionProjectSettingsSetup : UserControl
    {
        /// <summary>
        /// No metadata is given, so the default is null until a caller or binding supplies
        /// settings. The wrapper below only forwards to GetValue and SetValue, which bindings call
        /// directly, so code added to it would not run for bound updates.
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty ConnectionSettingsProperty = DependencyProperty.Register("ConnectionSettings",
                                                                                                           typeof (ConnectionSettings), typeof (ConnectionProjectSettingsSetup));

        public ConnectionProjectSettingsSetup()
        {
            InitializeComponent();
        }

        public ConnectionSettings ConnectionSettings
        {
            get { return (ConnectionSettings) GetValue(ConnectionSettingsProperty); }
            set { SetValue(ConnectionSettingsProperty, value); }
        }
    }
}

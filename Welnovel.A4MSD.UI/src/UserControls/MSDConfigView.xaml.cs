/*
 * Code-behind for a user control that only carries an A4MSDSettingsViewModel through a
 * SettingsView dependency property. The property defaults to null until a parent sets or binds a
 * value.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel;

namespace Welnovel.A4MSD.UI.UserControls
{
    /// <summary>
    /// Interaction logic for MSDConfigView.xaml
    /// </summary>
    public partial class MSDConfigView : UserControl
    {
        public static readonly DependencyProperty SettingsViewProperty =
            DependencyProperty.Register("SettingsView", typeof(A4MSDSettingsViewModel), typeof(MSDConfigView), new PropertyMetadata(null));

        public MSDConfigView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue, and WPF bindings set the dependency
        /// property directly, so any logic added here would be skipped by them.
        /// </summary>
        public A4MSDSettingsViewModel SettingsView
        {
            get { return (A4MSDSettingsViewModel)GetValue(SettingsViewProperty); }
            set { SetValue(SettingsViewProperty, value); }
        }
    }
}

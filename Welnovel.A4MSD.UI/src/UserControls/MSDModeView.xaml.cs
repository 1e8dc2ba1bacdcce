/*
 * Code-behind for a mode control that holds an A4MSDSettingsViewModel in a SettingsView dependency
 * property. A button click asks that view model to convert to the classic form.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel;

namespace Welnovel.A4MSD.UI.UserControls
{
    /// <summary>
    /// Interaction logic for MSDModeView.xaml
    /// </summary>
    public partial class MSDModeView : UserControl
    {
        public static readonly DependencyProperty SettingsViewProperty =
            DependencyProperty.Register("SettingsView", typeof(A4MSDSettingsViewModel), typeof(MSDModeView), new PropertyMetadata(null));

        public MSDModeView()
        {
            InitializeComponent();
        }

        public A4MSDSettingsViewModel SettingsView
        {
            get { return (A4MSDSettingsViewModel)GetValue(SettingsViewProperty); }
            set { SetValue(SettingsViewProperty, value); }
        }

        private void ButtonConvertClick(object sender, RoutedEventArgs e)
        {
            // SettingsView is used without a null check, so it must already be set or bound when
            // the button is clicked.
            SettingsView.ConvertToClassic();
        }
    }
}

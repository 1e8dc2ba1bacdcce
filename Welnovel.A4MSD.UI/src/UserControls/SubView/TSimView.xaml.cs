/*
 * Code-behind for a scan-editing view that holds a TSimViewModel and a settings view model as
 * dependency properties. Its three button handlers forward directly to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;

namespace Welnovel.A4MSD.UI.UserControls.SubView
{
    /// <summary>
    /// Interaction logic for TSimView.xaml
    /// </summary>
    public partial class TSimView : UserControl
    {
        public TSimView()
        {
            InitializeComponent();
        }
        
        public static readonly DependencyProperty TSimViewModelProperty =
            DependencyProperty.Register("TSimViewModel", typeof (TSimViewModel), typeof (TSimView), new PropertyMetadata(null));

        public TSimViewModel TSimViewModel
        {
            get { return (TSimViewModel) GetValue(TSimViewModelProperty); }
            set { SetValue(TSimViewModelProperty, value); }
        }

        /// <summary>
        /// Stored for bindings only; this code-behind never reads it.
        /// </summary>
        public static readonly DependencyProperty SettingsViewProperty =
            DependencyProperty.Register("SettingsView", typeof(A4MSDSettingsViewModel), typeof (TSimView), new PropertyMetadata(null));

        public A4MSDSettingsViewModel SettingsView
        {
            get { return (A4MSDSettingsViewModel) GetValue(SettingsViewProperty); }
            set { SetValue(SettingsViewProperty, value); }
        }

        /// <summary>
        /// Each handler needs TSimViewModel to be set; no null check is made.
        /// </summary>
        private void AddScan(object sender, RoutedEventArgs e)
        {
            TSimViewModel.AddScan();
        }

        /// <summary>
        /// The view model's RemoveScan takes no argument, so it alone decides which scan is
        /// removed, unlike TSimChinaView, which passes the grid selection.
        /// </summary>
        private void RemoveScan(object sender, RoutedEventArgs e)
        {
            TSimViewModel.RemoveScan();
        }

        private void Default(object sender, RoutedEventArgs e)
        {
            TSimViewModel.Default();
        }
    }
}

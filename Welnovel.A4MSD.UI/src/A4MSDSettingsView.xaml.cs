/*
 * Code-behind for a user control that holds an A4MSDSettingsViewModel in a bindable SettingsView
 * dependency property. It also carries a view state object that the constructor sets to the Mode
 * view type.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel;
using Welnovel.A4MSD.UI.Classes;

namespace Welnovel.A4MSD.UI
{
    /// <summary>
    /// Interaction logic for MSDSettingsView.xaml
    /// </summary>
    public partial class MSDSettingsView : UserControl
    {
        public static readonly DependencyProperty SettingsViewProperty =
            DependencyProperty.Register("SettingsView", typeof(A4MSDSettingsViewModel), typeof(MSDSettingsView), new PropertyMetadata(null));

        public MSDSettingsView()
        {
            InitializeComponent();
            // ViewState is a plain auto-property rather than a dependency property, and it starts
            // with ViewType set to Mode.
            ViewState = new MSDViewState { ViewType = MSDViewType.Mode };
        }

        public MSDViewState ViewState { get; set; }

        public A4MSDSettingsViewModel SettingsView
        {
            get { return (A4MSDSettingsViewModel)GetValue(SettingsViewProperty); }
            set { SetValue(SettingsViewProperty, value); }
        }
    }
}

/*
 * WPF control exposing an A4MSDSettingsViewModel as the bindable SettingsView dependency property;
 * the registration gives it a null default and no change callback, so only the XAML bindings react
 * to it.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel;

namespace Welnovel.A4MSD.ChannelBuilder.UI.UserControls
{
	public partial class MSDModeReview : UserControl
	{
		public MSDModeReview()
		{
			InitializeComponent();
		}
		public static readonly DependencyProperty SettingsViewProperty =
			DependencyProperty.Register("SettingsView", typeof(A4MSDSettingsViewModel), typeof(MSDModeReview));

		public A4MSDSettingsViewModel SettingsView
		{
			get { return (A4MSDSettingsViewModel)GetValue(SettingsViewProperty); }
			set { SetValue(SettingsViewProperty, value); }
		}
	}
}

/*
 * WPF control that only exposes an A4MSDSettingsViewModel as the bindable SettingsView dependency
 * property, with a null default and no change callback.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel;

namespace Welnovel.A4MSD.ChannelBuilder.UI.UserControls
{
	public partial class MSDConfigReview : UserControl
	{
		public MSDConfigReview()
		{
			InitializeComponent();
		}
		public static readonly DependencyProperty SettingsViewProperty =
				DependencyProperty.Register("SettingsView", typeof(A4MSDSettingsViewModel), typeof(MSDConfigReview));

		public A4MSDSettingsViewModel SettingsView
		{
			get { return (A4MSDSettingsViewModel)GetValue(SettingsViewProperty); }
			set { SetValue(SettingsViewProperty, value); }
		}
	}
}

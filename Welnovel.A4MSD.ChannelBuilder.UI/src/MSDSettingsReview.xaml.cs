/*
 * WPF control code-behind that exposes an A4MSDSettingsViewModel as the bindable SettingsView
 * dependency property, and starts each instance with a ViewState whose view type is rule building.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel;

namespace Welnovel.A4MSD.ChannelBuilder.UI
{
	public partial class MSDSettingsReview : UserControl
	{
		public static readonly DependencyProperty SettingsViewProperty =
				DependencyProperty.Register("SettingsView", typeof(A4MSDSettingsViewModel), typeof(MSDSettingsReview));

		public MSDSettingsReview()
		{
			InitializeComponent();
			ViewState = new MSDViewState() { ViewType = MSDViewType.RuleBuilding };
		}

		public A4MSDSettingsViewModel SettingsView
		{
			get { return (A4MSDSettingsViewModel)GetValue(SettingsViewProperty); }
			set { SetValue(SettingsViewProperty, value); }
		}

		/// <summary>
		/// A plain property with no change notification, so bindings see only the value set in the
		/// constructor.
		/// </summary>
		public MSDViewState ViewState { get; set; }
	}
}

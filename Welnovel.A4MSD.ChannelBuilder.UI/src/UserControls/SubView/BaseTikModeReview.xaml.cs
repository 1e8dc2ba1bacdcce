/*
 * WPF control exposing a TikModeViewModel as the bindable TikMode dependency property, null by
 * default and without a change callback, for its XAML to display.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;

namespace Welnovel.A4MSD.ChannelBuilder.UI.UserControls.SubView
{
	public partial class BaseTikModeReview : UserControl
	{
		public BaseTikModeReview()
		{
			InitializeComponent();
		}
		public static readonly DependencyProperty TikModeProperty =
			DependencyProperty.Register("TikMode", typeof(TikModeViewModel), typeof(BaseTikModeReview));

		public TikModeViewModel TikMode
		{
			get { return (TikModeViewModel)GetValue(TikModeProperty); }
			set { SetValue(TikModeProperty, value); }
		}
	}
}

/*
 * WPF control exposing a ScanViewModel as the bindable SetupScan dependency property; the
 * registered name matches the wrapper, which XAML bindings bypass by calling GetValue and SetValue
 * directly.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;

namespace Welnovel.A4MSD.ChannelBuilder.UI.UserControls.SubView
{
	public partial class ScanReview : UserControl
	{
		public static readonly DependencyProperty SetupScanProperty =
			DependencyProperty.Register("SetupScan", typeof(ScanViewModel), typeof(ScanReview));

		public ScanReview()
		{
			InitializeComponent();
		}

		public ScanViewModel SetupScan
		{
			get { return (ScanViewModel)GetValue(SetupScanProperty); }
			set { SetValue(SetupScanProperty, value); }
		}
	}
}

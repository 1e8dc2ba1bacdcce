/*
 * WPF control exposing a TSimChinaViewModel as the bindable TSimChinaViewModel dependency
 * property; the registration has no default value or change callback, so the property stays null
 * until it is bound or set.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;

namespace Welnovel.A4MSD.ChannelBuilder.UI.UserControls.SubView
{
	public partial class TSimChinaReview : UserControl
	{
		public TSimChinaReview()
		{
			InitializeComponent();
		}
		public static readonly DependencyProperty TSimChinaViewModelProperty =
			DependencyProperty.Register("TSimChinaViewModel", typeof(TSimChinaViewModel), typeof(TSimChinaReview));

		public TSimChinaViewModel TSimChinaViewModel
		{
			get { return (TSimChinaViewModel)GetValue(TSimChinaViewModelProperty); }
			set { SetValue(TSimChinaViewModelProperty, value); }
		}
	}
}

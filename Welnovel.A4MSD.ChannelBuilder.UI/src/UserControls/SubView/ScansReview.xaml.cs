/*
 * WPF control exposing a ScansViewModel as the ScansViewModel dependency property, null by
 * default; nothing in the code-behind reacts to changes, so updating the view relies on XAML
 * bindings.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;

namespace Welnovel.A4MSD.ChannelBuilder.UI.UserControls.SubView
{
	public partial class ScansReview : UserControl
	{
		public static readonly DependencyProperty ScansViewModelProperty =
			DependencyProperty.Register("ScansViewModel", typeof(ScansViewModel), typeof(ScansReview));

		public ScansReview()
		{
			InitializeComponent();
		}

		public ScansViewModel ScansViewModel
		{
			get { return (ScansViewModel)GetValue(ScansViewModelProperty); }
			set { SetValue(ScansViewModelProperty, value); }
		}
	}
}

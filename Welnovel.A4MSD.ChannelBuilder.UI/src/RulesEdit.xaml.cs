/*
 * WPF control taking a RulesViewModel dependency property whose change callback gives the grid row
 * named china two star units of height when HaveChina is true, and zero height otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.ChannelBuilder.UI.Classes;

namespace Welnovel.A4MSD.ChannelBuilder.UI
{
	public partial class RulesEdit : UserControl
	{
		public RulesEdit()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty RulesViewModelProperty =
				DependencyProperty.Register("RulesViewModel", typeof(RulesViewModel), typeof(RulesEdit), new UIPropertyMetadata(null, RulesChanged));

		private static void RulesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((RulesEdit)d).OnRulesChanged();
		}

		private void OnRulesChanged()
		{
			// This runs only when the property itself is replaced, so later HaveChina changes on
			// the same model do not resize the row; on null the row keeps its last height.
			var viewModel = RulesViewModel;
			if (viewModel != null)
				china.Height = viewModel.HaveChina ? new GridLength(2, GridUnitType.Star) : new GridLength(0);
		}

		public RulesViewModel RulesViewModel
		{
			get { return (RulesViewModel)GetValue(RulesViewModelProperty); }
			set { SetValue(RulesViewModelProperty, value); }
		}
	}
}

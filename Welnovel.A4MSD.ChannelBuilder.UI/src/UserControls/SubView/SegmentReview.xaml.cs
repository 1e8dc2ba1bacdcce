/*
 * WPF control with a bindable IsClassicMode flag, registered as a bool dependency property that
 * defaults to false, so it reads false until a binding or caller sets it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.A4MSD.ChannelBuilder.UI.UserControls.SubView
{
	public partial class SegmentReview : UserControl
	{
		public static readonly DependencyProperty IsClassicModeProperty =
				DependencyProperty.Register("IsClassicMode", typeof(bool), typeof(SegmentReview), new PropertyMetadata(false));

		public SegmentReview()
		{
			InitializeComponent();
		}

		public bool IsClassicMode
		{
			get { return (bool)GetValue(IsClassicModeProperty); }
			set { SetValue(IsClassicModeProperty, value); }
		}
	}
}

/*
 * WPF control that, whenever its DirectInputViewModel dependency property changes, binds the speed
 * and value column headers to the model's SpeedTitle and ValueTitle, or clears those bindings on
 * null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.A4MSD.UI.Classes.ViewModel;

namespace Welnovel.A4MSD.ChannelBuilder.UI.UserControls
{
	public partial class MSDDirectInputReview : UserControl
	{
		public static readonly DependencyProperty DirectInputProperty =
				DependencyProperty.Register("DirectInput", typeof(DirectInputViewModel),
																		typeof(MSDDirectInputReview), new UIPropertyMetadata(null, DirectInputChanged));

		private static void DirectInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((MSDDirectInputReview)d).OnDirectInputChanged();
		}

		public DirectInputViewModel DirectInput
		{
			get { return (DirectInputViewModel)GetValue(DirectInputProperty); }
			set { SetValue(DirectInputProperty, value); }
		}

		public MSDDirectInputReview()
		{
			InitializeComponent();
		}

		private void OnDirectInputChanged()
		{
			var directInput = DirectInput;
			if (directInput == null)
			{
				// Clearing keeps the headers from staying bound to a previous model after the
				// property is reset to null.
				BindingOperations.ClearBinding(speedColumn, DataGridColumn.HeaderProperty);
				BindingOperations.ClearBinding(valueColumn, DataGridColumn.HeaderProperty);
			}
			else
			{
				// Data grid columns sit outside the visual tree and do not inherit DataContext, so
				// the header bindings are built here with an explicit Source.
				BindingOperations.SetBinding(speedColumn, DataGridColumn.HeaderProperty,
																		 new Binding("SpeedTitle") { Source = DirectInput });

				BindingOperations.SetBinding(valueColumn, DataGridColumn.HeaderProperty,
																		 new Binding("ValueTitle") { Source = directInput });
			}
		}
	}
}

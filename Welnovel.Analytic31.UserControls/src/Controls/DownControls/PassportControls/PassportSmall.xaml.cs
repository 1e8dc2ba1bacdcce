/*
 * Compact passport view that binds a non-null DataContext to its own ChromatogramBind and manages
 * mouse scrolling and focus. Wheel events scroll scrollViewer by hand unless the comment editor
 * holds keyboard focus. Moving the mouse over the labeled control moves focus into the comment,
 * and moving it over the scroll area moves focus there, which decides which of the two gets the
 * next wheel event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls
{
	/// <summary>
	/// Логика взаимодействия для PassportSmall.xaml
	/// </summary>
	public partial class PassportSmall : IAnalytic31ViewControl
	{
		public PassportSmall()
		{
			InitializeComponent();
		}

		private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();

		public ChromatogramBind ChromatogramBind
		{
			get { return _chromatogramBind; }
		}

		// ReSharper disable once UnusedParameter.Local
		private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (DataContext == null)
			{
				return;
			}

			_chromatogramBind.Bind(DataContext);
		}

		private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Если фокус клавиатуры на комментарии то не скроллить, так как нужен скролл редактора.
			if (comment.IsKeyboardFocusWithin)
			{
				return;
			}

			// The wheel event goes to GuiUtils.ManualScroll together with scrollViewer.
			GuiUtils.ManualScroll(scrollViewer, e);
		}

		private void LabeledControl_MouseMove(object sender, MouseEventArgs e)
		{
			if (!comment.IsKeyboardFocusWithin)
			{
				// Focusing only when focus is outside avoids refocusing on every mouse move.
				comment.FocusControl();
			}
		}

		private void scrollViewer_MouseMove(object sender, MouseEventArgs e)
		{
			if (!scrollViewer.IsKeyboardFocusWithin)
			{
				scrollViewer.Focus();
			}
		}
	}
}

/*
 * Flashes a red frame over one DataGrid column or row and then removes itself. The constructor
 * measures the target area, sizes a border to it, adds the adorner to the layer and starts an
 * animation. When the animation ends, the adorner removes itself from the layer. Layout places the
 * border at the origin, and GetDesiredTransform shifts it to the target rectangle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Classes
{
	public class DataGridAdorner : Adorner
	{
		private UIElement _elementToShow;
		private Rect _rect;
		public DataGridAdorner(AdornerLayer adornerLayer, DataGrid dataGrid, DataGridColumn column) : base(dataGrid)
		{
			var border = CreateBorder();
			_elementToShow = border;
			_rect = GuiUtils.GetColumnRect(dataGrid, column);
			border.Width = _rect.Width;
			border.Height = _rect.Height;
			// The adorner is added before the animation starts, so the Completed handler always
			// has something to remove.
			adornerLayer.Add(this);
			CreateAnimation(adornerLayer, border);
		}
		public DataGridAdorner(AdornerLayer adornerLayer, DataGrid dataGrid, DataGridRow row) : base(dataGrid)
		{
			var border = CreateBorder();
			_elementToShow = border;
			_rect = GuiUtils.GetRowRect(dataGrid, row);
			border.Width = _rect.Width;
			border.Height = _rect.Height;
			adornerLayer.Add(this);
			CreateAnimation(adornerLayer, border);
		}

		private static Border CreateBorder()
		{
			return new Border
			{
				BorderThickness = new Thickness(5),
				BorderBrush = Brushes.Red,
				Background = Brushes.Transparent,
				VerticalAlignment = VerticalAlignment.Top,
				HorizontalAlignment = HorizontalAlignment.Left
			};
		}

		private void CreateAnimation(AdornerLayer adornerLayer, Border border)
		{
			ColorAnimation colorAnimation = new ColorAnimation(Colors.Red,
											 Colors.Yellow, new Duration(TimeSpan.FromSeconds(0.1)));
			colorAnimation.AutoReverse = true;

			Storyboard storyboard = new Storyboard();
			storyboard.RepeatBehavior = new RepeatBehavior(3);
			storyboard.Children.Add(colorAnimation);
			Storyboard.SetTarget(colorAnimation, border);
			Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(Border.BorderBrush).(SolidColorBrush.Color)"));

			storyboard.Completed += (sender, args) => { adornerLayer.Remove(this); };
			storyboard.Begin();
		}
		protected override Size MeasureOverride(Size constraint)
		{
			_elementToShow.Measure(constraint);
			// Claims the whole available size; the border's own Width and Height keep it at the
			// rectangle's size.
			return constraint;
		}

		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
		{
			return new GeneralTransformGroup
			{
				Children = {
									transform,
									new TranslateTransform(_rect.Left, _rect.Top)
			}
			};
		}
		protected override Size ArrangeOverride(Size finalSize)
		{
			_elementToShow.Arrange(new Rect(finalSize));
			return finalSize;
		}
		protected override Visual GetVisualChild(int index)
		{
			// The index is not checked, because the only child is the border.
			return _elementToShow;
		}
		protected override int VisualChildrenCount
		{
			get
			{
				return 1;
			}
		}
	}
}

/*
 * Panel that stacks children top to bottom in columns and starts a new column when a child would
 * overflow the height. Measure and arrange both run the same placement; measure is virtual and
 * records no rectangles. A first pass counts the columns needed at the available height. If they
 * overflow the width, the height becomes the total child height divided by the column count, and
 * the pass repeats, with one column fewer each time, until it fits or the count runs out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Welnovel.Converter.Common.Extension;

namespace Welnovel.Converter.Common.CommonControls
{
	public class WrapPanelEx : Panel
	{
		/// <summary>
		/// Children are measured with no limit, so DesiredSize is their natural size.
		/// </summary>
		static readonly Size _infSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
		ScrollViewer _scrollViewer;

		private bool IsElementVisible(Size panelSize, Rect rect, bool canResize)
		{
			// A zero-width child at the left edge always counts as fitting.
			if (rect.Left == 0 && rect.Right == 0)
			{
				return true;
			}

			// In the balancing passes (canResize) only the top must lie within the height, so a
			// child may hang past the bottom. The first pass also requires the bottom to fit.
			var acceptableInWidth = rect.Right <= panelSize.Width && rect.Top <= panelSize.Height;

			if (!canResize)
			{
				return acceptableInWidth && rect.Bottom <= panelSize.Height;
			}

			return acceptableInWidth;
		}

		private Rect GetElementRect(UIElement element, double x, double y)
		{
			element.Measure(_infSize);

			return new Rect(new Point(x, y), element.DesiredSize);
		}

		private Rect Shift(Rect rect, double shift)
		{
			// Starts a new column: x moves right by the previous column's widest child, and y goes
			// back to 0.
			return new Rect(rect.X + shift, 0, rect.Width, rect.Height);
		}

		/// <summary>
		/// Expects one rectangle for each child, in Children order.
		/// </summary>
		private void PlaceChildsOnPos(List<Rect> placement)
		{
			var childIndex = 0;
			foreach (UIElement child in Children)
			{
				child.Arrange(placement[childIndex++]);
			}
		}
		
		public WrapPanelEx()
		{
			// PlaceChilds repeats this lookup while the field is still null.
			_scrollViewer = this.FindVisualParent<ScrollViewer>();
		}

		/// <summary>
		/// Returns whether every child fitted within the width. After the first child that does not
		/// fit, later children are only counted in SumHeight, and in non-virtual passes they are
		/// recorded at the last position without moving it.
		/// </summary>
		private bool Calculate(PlacementSettings settings, bool isVirtual, bool needCalcCountColumn)
		{
			var fits = true;

			settings.Placement.Clear();

			settings.SumHeight = 0;

			var ghostChild = new Rect(0, 0, 1, 1);
			var bounds = new Rect(0, 0, 0, 0);
			double ghostWidth = 0;

			if (needCalcCountColumn)
				settings.ColumnCount = 1;

			foreach (UIElement child in Children)
			{
				ghostChild = GetElementRect(child, ghostChild.Left, ghostChild.Top);

				settings.SumHeight += ghostChild.Height;

				if (fits)
				{
					if (IsElementVisible(settings.PlacementSize, ghostChild, !needCalcCountColumn))
					{
						ghostWidth = Math.Max(ghostWidth, ghostChild.Width);
						bounds.Height = Math.Max(bounds.Height, ghostChild.Bottom);
					}
					else
					{
						ghostChild = Shift(ghostChild, ghostWidth);
						ghostWidth = ghostChild.Width;
						bounds.Height = Math.Max(bounds.Height, ghostChild.Bottom);

						// Example: at height 100 and width 120, three children of 50x40 fill 0-40
						// and 40-80. The third would end at 120, so in the first pass it shifts to
						// x 50 and ColumnCount becomes 2. Its right edge, 100, is within 120, so
						// the pass still fits.
						fits = ghostChild.Right <= settings.PlacementSize.Width;
						if (fits && needCalcCountColumn) settings.ColumnCount++;
					}

					if (!isVirtual)
						settings.Placement.Add(ghostChild);

					bounds.Width = Math.Max(ghostChild.Right, bounds.Width);

					ghostChild.Offset(0, ghostChild.Height);
				}
				else if (!isVirtual)
				{
					settings.Placement.Add(ghostChild);
				}
			}

			if (fits)
			{
				if (bounds.Height > settings.PlacementSize.Height || Double.IsInfinity(settings.PlacementSize.Width) || Double.IsInfinity(settings.PlacementSize.Height))
				{
					// A successful pass grows the height to the tallest column bottom, so the
					// children are never clipped. An unbounded size, left when no ScrollViewer
					// bounds the panel, shrinks to the children's bounds, as layout cannot return
					// infinity.
					settings.PlacementSize = bounds.Size;
				}
			}

			return fits;
		}

		private Size PlaceChilds(Size availableSize, bool isVirtual)
		{
			if (_scrollViewer == null)
			{
				_scrollViewer = this.FindVisualParent<ScrollViewer>();
			}

			var settings = new PlacementSettings
			{
				PlacementSize =
					new Size(Double.IsInfinity(availableSize.Width) && _scrollViewer != null ? Math.Max(0, _scrollViewer.ViewportWidth - 2) : availableSize.Width,
					Double.IsInfinity(availableSize.Height) && _scrollViewer != null ? Math.Max(0, _scrollViewer.ViewportHeight - 2) : availableSize.Height)
			};

			if (!Calculate(settings, isVirtual, true))
			{
				// Example: a SumHeight of 120 over 2 columns gives a height of 60 for the next
				// pass.
				settings.RecalcPlacementSize();

				while (!Calculate(settings, isVirtual, false))
				{
					// If the count cannot be decreased, the loop stops and keeps the settings from
					// the last pass that failed.
					if (settings.TryDecreaseColumnCount())
					{
						settings.RecalcPlacementSize();
					}
					else
					{
						break;
					}
				}
			}
			if (!isVirtual)
				PlaceChildsOnPos(settings.Placement);

			return settings.PlacementSize;
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			if (Children.Count == 0)
			{
				// An empty panel asks for 10x10.
				return new Size(10, 10);
			}

			return PlaceChilds(availableSize, true);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (Children == null || Children.Count == 0)
			{
				return finalSize;
			}

			return PlaceChilds(finalSize, false);
		}
	}

	public class PlacementSettings
	{
		/// <summary>
		/// The total desired height of all children in the last pass; RecalcPlacementSize divides
		/// it by the column count.
		/// </summary>
		public double SumHeight { get; set; }

		public void RecalcPlacementSize()
		{
			PlacementSize = new Size(PlacementSize.Width, SumHeight / ColumnCount);
		}

		public bool TryDecreaseColumnCount()
		{
			// This is a post-decrement: it returns whether the count was positive before the
			// decrement, so the count can reach 0.
			return ColumnCount-- > 0;
		}
		public int ColumnCount { get; set; }

		public Size PlacementSize { get; set; }
		/// <summary>
		/// Filled only by non-virtual passes, in the same order as the children.
		/// </summary>
		public List<Rect> Placement = new List<Rect>();

	}

}

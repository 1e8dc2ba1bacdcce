/*
 * Lays children out in columns, top to bottom, starting a new column to the right when a child no
 * longer fits the target height. Measure and arrange both run PlaceChilds. It first tries one
 * column within the given size, or the ScrollViewer viewport when that size is unbounded. On
 * failure it sets the target height to the summed child height divided by the column count and
 * retries, lowering the count until a layout fits. Measure only computes the size; arrange also
 * records each child's rect and arranges the children in order. PlacementSettings carries the
 * target size, column count, summed height and rects between passes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.UserControls.ThirdPartyClasses;
using Welnovel.A4MSD.UI.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
    public class WrapPanelEx : Panel
    {
        private ScrollViewer _scrollViewer;
        public WrapPanelEx()
        {
           _scrollViewer = VisualHelper.FindVisualParent<ScrollViewer>(this);
        }

        /// <summary>
        /// Measuring each child against an infinite size makes its DesiredSize its natural size,
        /// independent of the panel.
        /// </summary>
        private static readonly Size _infSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
        /// <summary>
        /// Reported sizes are capped at this value, and IsInfinity treats it as unbounded, so a
        /// capped size that comes back as an available size is still treated as unbounded.
        /// </summary>
        private const double DoubleInfinity = 1e+06;
        private bool IsElementVisible(Size panelSize, Rect rect, bool canResize)
        {
            // A rect whose Left and Right are both 0, such as a zero-width child at x 0, always
            // counts as fitting.
            if (rect.Left == 0 && rect.Right == 0)
            {
                return true;
            }

            // With canResize true, used in the retry passes, only the child's top has to lie
            // within the height, so it may run past the bottom. In the first pass its bottom must
            // fit as well.
            bool resultIsVisible = rect.Right <= panelSize.Width && rect.Top <= panelSize.Height;
            if (!canResize)
            {
                return resultIsVisible && rect.Bottom <= panelSize.Height;
            }
            return resultIsVisible;
        }

        private Rect GetElementRect(UIElement element, double x, double y)
        {
            element.Measure(_infSize);
            return new Rect(new Point(x, y), element.DesiredSize);
        }

        private Rect Shift(Rect rect, double shift)
        {
            // Moves the rect right by shift and back to the top. For example, (0,200) with width
            // 80 shifted by 80 becomes (80,0).
            return new Rect(rect.X + shift, 0, rect.Width, rect.Height);
        }
        private void PlaceChildsOnPos(List<Rect> placement)
        {
            int i = 0;
            foreach (UIElement child in Children)
            {
                // Children beyond the recorded rects, left over after a failed pass, are not
                // arranged.
                if (i >= placement.Count)
                {
                    break;
                }
                child.Arrange(placement[i++]);
            }
        }

        /// <summary>
        /// Example: a 100x100 target with three 40x60 children. Child 2's bottom (120) overflows,
        /// so it starts column 2 at x 40 and ColumnCount becomes 2. Child 3 would start at x 80 and
        /// end at 120, past the width, so the pass fails with SumHeight 180. The retry uses height
        /// 90: child 2's top 60 fits, and child 3 moves to (40,0). The pass succeeds, and the size
        /// becomes 80x120.
        /// </summary>
        private bool Calculate(PlacementSettings settings, bool isVirtual, bool needCalcCountColumn, bool forceCalc)
        {
            bool isSuccess = true;
            var placement = settings.Placement;
            placement.Clear();
            // Reset because the same settings object is reused by every retry pass.
            settings.SumHeight = 0;

            Rect childBounds = new Rect(0, 0, 1, 1);
            Rect realBounds = new Rect(0, 0, 0, 0);
            double lastColumnWidth = 0;
            if (needCalcCountColumn)
            {
                settings.ColumnCount = 1;
            }
            foreach (UIElement child in Children)
            {
                childBounds = GetElementRect(child, childBounds.Left, childBounds.Top);
                // SumHeight counts every child, even after a failure, so the next pass's height
                // estimate covers all of them.
                settings.SumHeight += childBounds.Height;
                if (isSuccess)
                {
                    if (forceCalc || IsElementVisible(settings.PlacementSize, childBounds, !needCalcCountColumn))
                    {
                        lastColumnWidth = Math.Max(lastColumnWidth, childBounds.Width);
                        realBounds.Height = Math.Max(realBounds.Height, childBounds.Bottom);
                    }
                    else
                    {
                        // A new column starts at the current column's left edge plus the widest
                        // child seen in that column.
                        childBounds = Shift(childBounds, lastColumnWidth);
                        lastColumnWidth = childBounds.Width;
                        realBounds.Height = Math.Max(realBounds.Height, childBounds.Bottom);
                        isSuccess = childBounds.Right <= settings.PlacementSize.Width;
                        if (isSuccess && needCalcCountColumn)
                        {
                            settings.ColumnCount++;
                        }
                    }
                    // Measure passes record no rects; only arrange needs them.
                    if (!isVirtual)
                    {
                        placement.Add(childBounds);
                    }
                    realBounds.Width = Math.Max(childBounds.Right, realBounds.Width);
                    childBounds.Offset(0, childBounds.Height);
                }
            }

            if (isSuccess)
            {
                if (realBounds.Height > settings.PlacementSize.Height)
                {
                    // When the content is taller than the target, the whole size, width included,
                    // is replaced by the actual bounds.
                    settings.PlacementSize = realBounds.Size;
                }
            }
            return isSuccess;
        }


        /// <summary>
        /// An unbounded dimension takes the ScrollViewer ancestor's viewport, or stays unbounded
        /// when there is none, and CheckCorrect then clamps the size returned to DoubleInfinity.
        /// </summary>
        private Size PlaceChilds(Size availableSize, bool isVirtual)
        {
            // When the constructor found no ScrollViewer, the lookup is retried during layout,
            // once the panel may be in a visual tree.
            if (_scrollViewer == null)
            {
                _scrollViewer = VisualHelper.FindVisualParent<ScrollViewer>(this);
            }
            
            var settings = new PlacementSettings
                               {
                                   PlacementSize =
                                       new Size(
                                       IsInfinity(availableSize.Width) && _scrollViewer != null ? Math.Max(0, _scrollViewer.ViewportWidth - 2) : availableSize.Width,
                                       IsInfinity(availableSize.Height) && _scrollViewer != null ? Math.Max(0, _scrollViewer.ViewportHeight - 2) : availableSize.Height)
                               };
            //сначала попытка втиснуть в одну колонку.
            if (!(Calculate(settings, isVirtual, true, false)))
            {
                settings.RecalcPlacementSize();
                //если не получилось, то определим, сколько столбцов
                while (!Calculate(settings, isVirtual, false, settings.ColumnCount < 2))
                {
                    if (!settings.TryDecreaseColumnCount())
                    {
                        break;
                    }
                    settings.RecalcPlacementSize();
                }
            }
            // Only arrange positions children, using the rects from the last pass.
            if (!isVirtual)
            {
                PlaceChildsOnPos(settings.Placement);
            }
            return settings.PlacementSize;
        }

        private bool IsInfinity(double value)
        {
            return double.IsInfinity(value) || value == DoubleInfinity;
        }

        private Size CheckCorrect(Size size)
        {
            // A size is rewritten only when a dimension is infinite, and then both dimensions are
            // capped at DoubleInfinity.
            if (double.IsInfinity(size.Height) || double.IsInfinity(size.Width))
            {
                return new Size(Math.Min(DoubleInfinity, size.Width), Math.Min(DoubleInfinity, size.Height));
            }
            return size;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // An empty panel asks for 10x10 in measure, while arrange returns finalSize unchanged.
            var res = Children.Count == 0 ? new Size(10, 10) : PlaceChilds(availableSize, true);
            res = CheckCorrect(res);
            return res;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var res = Children == null || Children.Count == 0 ? finalSize : PlaceChilds(finalSize, false);
            res = CheckCorrect(res);
            return res;
        }
    }

    /// <summary>
    /// Mutable state shared across the Calculate passes of a single PlaceChilds call.
    /// </summary>
    public class PlacementSettings
    {
        public double SumHeight { get; set; }

        public void RecalcPlacementSize()
        {
            // The width is kept and the height is spread evenly over the columns. For example,
            // SumHeight 180 with ColumnCount 2 gives a height of 90.
            PlacementSize = new Size(PlacementSize.Width, SumHeight / ColumnCount);
        }

        public bool TryDecreaseColumnCount()
        {
            // The decrement happens after the comparison, so a count of 3 returns true and leaves
            // 2.
            return ColumnCount-- > 0;
        }

        public int ColumnCount { get; set; }
        public Size PlacementSize { get; set; }
        public List<Rect> Placement = new List<Rect>();
    }
}

/*
 * Wraps a cell element in a two-column grid. The filled rectangle sits in the left column, whose
 * star width is the value's position between Min and Max, and the element spans both columns on
 * top of it, so a bar appears behind the element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welnovel.Controls.Common
{
    public class SimpleBackgroundColorer: IBackgroundColorer
    {
        private Brush _colorBrush = Brushes.LightGreen;

        public double Max { get; set; }
        public double Min { get; set; }
        public Brush Brush
        {
            get
            {
                return _colorBrush;
            }
            set
            {
                _colorBrush = value;
            }
        }

        public FrameworkElement Wrap(FrameworkElement element, object value)
        {
            var stack = new Grid() {HorizontalAlignment = HorizontalAlignment.Stretch};

            // Values that are not doubles, including boxed ints, are returned unwrapped.
            if (!(value is double))
                return element;

            var curVal = (double)value;

            double diapason = Max - Min;
            // A zero or negative range is treated as 1, and the ratio is clamped to 0..1. With Min
            // 0 and Max 50, a value of 20 gives a 0.4/0.6 split and a value of 80 gives a full
            // bar.
            if (diapason <= 0)
                diapason = 1;
            var ratio = Math.Max(Math.Min((curVal - Min) / diapason, 1), 0);
            var ratio2 = 1 - ratio;

            stack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ratio, GridUnitType.Star) });
            stack.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ratio2, GridUnitType.Star) });

            var rect = new Rectangle() {Fill = Brush};

            stack.Children.Add(rect);
            Grid.SetColumnSpan(element, 2);
            stack.Children.Add(element);

            // The clamped ratio is also kept in the grid's Tag.
            stack.Tag = ratio;

            return stack;
        }
    }
}

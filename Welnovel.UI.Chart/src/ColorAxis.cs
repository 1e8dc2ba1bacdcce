/*
 * Draws a vertical color scale into a bitmap and lets the user edit the value range it colors.
 * ViewY sets which values run along the height, through the Y helper that converts between pixel
 * rows and values. ViewZ sets the range used for coloring: each pixel row is filled with the color
 * of its value, and two white lines mark ViewZ's minimum and maximum. Dragging a line moves that
 * bound, dragging elsewhere pans ViewY, a double click fits ViewY around ViewZ, and the wheel is
 * passed to the helper.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.UI.Chart.Helpers;

namespace Welnovel.UI.Chart
{
    [DesignTimeVisible(true)]
    public class ColorAxis : BitmapCanvas
    {
        public static readonly DependencyProperty ViewYProperty;

        public static readonly DependencyProperty ViewZProperty;

        static ColorAxis()
        {
            ViewYProperty = DependencyProperty.Register(
                "ViewY",
                typeof(View),
                typeof(ColorAxis),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    (o, e) =>
                    {
                        var panel = (ColorAxis)o;
                        // The old view is unsubscribed so that a replaced view no longer redraws
                        // this axis. On the new view, removing the handler before adding it keeps
                        // a single subscription even if it was already attached.
                        var view = e.OldValue as INotifyPropertyChanged;
                        if (view != null)
                            view.PropertyChanged -= panel.OnViewPropertyChanged;

                        view = e.NewValue as INotifyPropertyChanged;
                        if (view == null)
                            return;

                        view.PropertyChanged -= panel.OnViewPropertyChanged;
                        view.PropertyChanged += panel.OnViewPropertyChanged;
                    },
                    (o, v) =>
                    {
                        // Coercion runs before the change callback and turns null into a fresh
                        // View, so ViewY is never null. It also points Y at the view, which is why
                        // the constructor must create Y before it sets ViewY.
                        var panel = (ColorAxis)o;
                        var view = (View)v ?? new View();
                        panel.Y.View = view;
                        return view;
                    }));

            ViewZProperty = DependencyProperty.Register(
                "ViewZ",
                typeof(View),
                typeof(ColorAxis),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    (o, e) =>
                    {
                        var panel = (ColorAxis)o;
                        var view = e.OldValue as INotifyPropertyChanged;
                        if (view != null)
                            view.PropertyChanged -= panel.OnViewPropertyChanged;

                        view = e.NewValue as INotifyPropertyChanged;
                        if (view == null)
                            return;

                        view.PropertyChanged -= panel.OnViewPropertyChanged;
                        view.PropertyChanged += panel.OnViewPropertyChanged;
                    },
                    (o, v) => (View)v ?? new View()));
        }

        public ColorAxis()
        {
            // ActualHeight is passed as a delegate so that the helper always sees the current
            // height after layout, not the height at construction.
            Y = new ViewHelper(() => ActualHeight, true);
            // Setting null runs the coerce callback, which gives every new axis its own default
            // ViewY and ViewZ instead of leaving them null.
            ViewY = null;
            ViewZ = null;
            ClipToBounds = true;
            Focusable = false;
        }

        protected readonly ViewHelper Y;

        public View ViewY
        {
            get { return (View)GetValue(ViewYProperty); }
            set { SetValue(ViewYProperty, value); }
        }

        public View ViewZ
        {
            get { return (View)GetValue(ViewZProperty); }
            set { SetValue(ViewZProperty, value); }
        }

        /// <summary>
        /// The pixel-to-value delegate is fetched once, before the loop. Row y gets one horizontal
        /// line colored by normalizing its value through ViewZ, so a row's color depends on both
        /// views.
        /// </summary>
        private void RenderColors()
        {
            var width = Bitmap.PixelWidth;
            var height = Bitmap.PixelHeight;
            var py2v = Y.PointToValueDelegate(null);
            var view = ViewZ;

            for (int y = 0; y < height; y++)
                Bitmap.DrawLineBresenham(0, y, width, y, view.Normalize(py2v(y)).ToColor());
        }

        private enum Marker
        {
            None = 0,
            Minimum,
            Maximum
        };

        /// <summary>
        /// Marker positions are truncated to int for drawing, while HitMarker compares the
        /// unrounded positions.
        /// </summary>
        private void RenderMarkers()
        {
            var color = Helpers.ColorConverter.Rgb(255, 255, 255);
            var width = Bitmap.PixelWidth;
            var y = (int)Y.ValueToPoint(ViewZ.Minimum);
            Bitmap.DrawLineBresenham(0, y, width, y, color);
            y = (int)Y.ValueToPoint(ViewZ.Maximum);
            Bitmap.DrawLineBresenham(0, y, width, y, color);
        }

        protected override void OnRender(DrawingContext context)
        {
            // While the control has no size, or ViewY's range is zero or less, nothing is drawn
            // and base.OnRender is not called.
            if (RenderSize.IsEmpty || Y.View.Range <= 0)
                return;

            // The steps run in the order clear, colors, markers, so the marker lines are painted
            // over the color rows.
            using (Bitmap.GetBitmapContext())
            {
                Bitmap.Clear();
                RenderColors();
                RenderMarkers();
            }

            base.OnRender(context);
        }

        /// <summary>
        /// Minimum is tested first. When both lines lie within 5 pixels of the pointer, for
        /// instance when ViewZ's bounds map to nearly the same row, the minimum line wins.
        /// </summary>
        private Marker HitMarker(Point point)
        {
            if (Math.Abs(Y.ValueToPoint(ViewZ.Minimum) - point.Y) < 5)
                return Marker.Minimum;
            else if (Math.Abs(Y.ValueToPoint(ViewZ.Maximum) - point.Y) < 5)
                return Marker.Maximum;

            return Marker.None;
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            base.OnQueryCursor(e);
            if (e.Handled)
                return;

            var point = e.GetPosition(this);
            if (HitMarker(point) == Marker.None)
                return;

            e.Handled = true;
            e.Cursor = Cursors.ScrollNS;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled)
                return;

            var point = e.GetPosition(this);
            // Example: a ViewZ of 100 to 0 is first ordered to 0 to 100. Then d is 2 and ViewY
            // becomes -2 to 102, a margin of one fiftieth of the span on each side.
            if (e.ClickCount >= 2)
            {
                e.Handled = true;
                var min = Math.Min(ViewZ.Minimum, ViewZ.Maximum);
                var max = Math.Max(ViewZ.Minimum, ViewZ.Maximum);
                ViewZ.BeginInit();
                ViewZ.Minimum = min;
                ViewZ.Maximum = max;
                ViewZ.EndInit();

                var d = (max - min) / 50;
                ViewY.BeginInit();
                ViewY.Minimum = min - d;
                ViewY.Maximum = max + d;
                ViewY.EndInit();
            }
            else
            {
                var marker = HitMarker(point);
                if (marker == Marker.Minimum)
                {
                    e.Handled = true;
                    var oldMinimum = ViewZ.Minimum;
                    var fixMaximum = ViewZ.Maximum;

                    // The maximum captured at press is written back on every move inside the same
                    // BeginInit/EndInit pair as the new minimum. Cancel restores the minimum from
                    // the press.
                    DragDropHandler.Start(this, (drag, action) =>
                        {
                            ViewZ.BeginInit();
                            ViewZ.Minimum = action == DragAction.Cancel ? oldMinimum : Y.PointToValue(drag.Y);
                            ViewZ.Maximum = fixMaximum;
                            ViewZ.EndInit();
                        });
                }
                else if (marker == Marker.Maximum)
                {
                    e.Handled = true;
                    var oldMaximum = ViewZ.Maximum;

                    DragDropHandler.Start(this, (drag, action) =>
                        {
                            // Only Maximum changes here, and it is set directly without
                            // BeginInit/EndInit. Cancel restores the value from the press.
                            ViewZ.Maximum = action == DragAction.Cancel ? oldMaximum : Y.PointToValue(drag.Y);
                        });
                }
                else
                {
                    e.Handled = true;
                    var startMinimum = Y.View.Minimum;

                    DragDropHandler.Start(this, (drag, action) =>
                        {
                            // The offset is measured in values from the press point. If the press
                            // was at value 10 and the pointer is now at value 12, the minimum
                            // becomes its start value minus 2.
                            Y.View.Minimum = startMinimum + Y.PointToValue(point.Y) - Y.PointToValue(drag.Y);
                        });
                }
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Handled)
                return;

            e.Handled = true;
            Y.OnMouseWheel(e.GetPosition(this).Y, e.Delta);
        }

        /// <summary>
        /// Both views' subscriptions share this handler, so a change to any property of either view
        /// redraws the whole axis.
        /// </summary>
        protected void OnViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }
    }
}

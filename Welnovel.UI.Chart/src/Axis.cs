/*
 * Draws a chart axis as a WPF control: a baseline, major and minor ticks, numeric labels and an
 * optional caption, all computed in OnRender from the Minimum, Maximum and Range of the bound
 * View. The private ViewHelper X converts between axis values and pixel positions. X is rebuilt
 * whenever Orientation changes and carries the same View across. A vertical axis is the horizontal
 * drawing turned 90 degrees by LayoutTransform. Setting View subscribes to its change
 * notifications, so any view change redraws the axis, and it rebinds the tooltip that shows the
 * current bounds. Dragging pans the view by moving Minimum, the wheel is passed to X, and a
 * double-click asks the view to show everything.
 */
namespace Welnovel.UI.Chart
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using Converters;
    using Helpers;

    [DesignTimeVisible]
    public class Axis : Control
    {
        /// <summary>
        /// Sub-ticks are drawn 3 pixels long and major ticks 6. TicksLength also moves the labels
        /// below the baseline and adds to the measured height.
        /// </summary>
        private const double SubTicksLength = 3;
        private const double TicksLength = 6;
        /// <summary>
        /// Serves as the base of the decade step in CalcTicks and as a pixel spacing: one candidate
        /// tick per 10 pixels of width, and at least 10 pixels of gap between labels.
        /// </summary>
        private const double MinTicksStep = 10;
        /// <summary>
        /// Read once, when the type is first used; every label keeps that culture's number format.
        /// </summary>
        private static readonly CultureInfo Culture = CultureInfo.CurrentCulture;
        private readonly ToolTip _tooltip = new ToolTip();
        /// <summary>
        /// Starts as Vertical so that the constructor's assignment of Horizontal passes the
        /// equality check and runs the full setter.
        /// </summary>
        private Orientation _orientation = Orientation.Vertical;
        /// <summary>
        /// Height of a formatted "0", refreshed on each measure. It is the minimum background
        /// height and the rotation centre for vertical labels.
        /// </summary>
        private double _textHeight;

        public Axis()
        {
            X = new ViewHelper(() => ActualWidth);
            Orientation = Orientation.Horizontal;
            ToolTip = _tooltip;
            // The tooltip appears after a quarter of the default initial delay.
            ToolTipService.SetInitialShowDelay(this, ToolTipService.GetInitialShowDelay(this) / 4);
            ClipToBounds = true;
            IsTabStop = false;
            Focusable = false;
        }

        public Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                // Returning early on an unchanged value avoids rebuilding X and the tooltip
                // binding.
                if (_orientation == value) return;
                _orientation = value;

                // A new ViewHelper is made for each orientation but takes over the old View, so
                // switching orientation keeps the current range.
                if (_orientation == Orientation.Horizontal)
                {
                    LayoutTransform = null;
                    Cursor = Cursors.ScrollWE;
                    X = new ViewHelper(() => ActualWidth) {View = X.View};
                }
                else
                {
                    // The vertical axis is drawn exactly like the horizontal one and then turned,
                    // so RenderSize.Width in the drawing code is the axis length in both cases.
                    LayoutTransform = new RotateTransform(90);
                    Cursor = Cursors.ScrollNS;
                    X = new ViewHelper(() => ActualWidth, true) {View = X.View};
                }

                // Passing the view back through the View property runs its coerce callback, which
                // rebuilds the tooltip text for the new orientation.
                View = X.View;
            }
        }

        public View View
        {
            get { return (View) GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Maps between axis values and pixels along RenderSize.Width. It is replaced by the
        /// Orientation setter and gets its View from the coerce callback of ViewProperty.
        /// </summary>
        private ViewHelper X { get; set; }

        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Renders the text at point into its own DrawingGroup. With a background, the text is
        /// wrapped in a group that first fills the text's bounds, stretched to at least
        /// _textHeight, so short strings still get a full-height box.
        /// </summary>
        private DrawingGroup DrawText(FormattedText text, Point point, Brush background = null)
        {
            var result = new DrawingGroup();
            using (var context = result.Open())
                context.DrawText(text, point);

            if (background == null) return result;

            var back = new DrawingGroup();
            using (var context = back.Open())
            {
                var rect = result.Bounds;
                rect.Height = Math.Max(rect.Height, _textHeight);
                context.DrawRectangle(background, null, rect);
                context.DrawDrawing(result);
            }
            return back;
        }

        /// <summary>
        /// The axis asks for no width and for one line of text plus the tick length in height,
        /// capped by the available height. Under the vertical LayoutTransform this height becomes
        /// the axis's width.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var render = new Helpers.TextRender(this);
            _textHeight = render.GetFormattedText("0", TextAlignment.Left).Height;
            return new Size(0, Math.Min(_textHeight + TicksLength, availableSize.Height));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        /// <summary>
        /// Yields round tick values that cover the view, about count of them. The raw step
        /// Range/count is scaled to its decade, rounded up and snapped to 1, 2.5, 5 or 10 times
        /// that decade. For example, Minimum 12, Maximum 40 and count 10 give a raw step of 2.8,
        /// decade 1 and ceiling 3, which snaps to 5; ticks start at floor(12/5)*5 = 10 and run
        /// while below 45, giving 10, 15, ..., 40.
        /// </summary>
        private IEnumerable<double> CalcTicks(int count)
        {
            var step = X.View.Range/count;
            var temp = Math.Pow(MinTicksStep, Math.Floor(Math.Log10(step)));
            step = Math.Ceiling(step/temp);

            if (step <= 1)
                step = 1;
            else if (step <= 2.5)
                step = 2.5;
            else if (step <= 5)
                step = 5;
            else
                step = 10;

            step *= temp;

            // Starting at or below Minimum and running up to one step past Maximum gives each edge
            // interval ticks on both sides, so the sub-ticks reach the control's edges.
            double last = double.NegativeInfinity,
                   end = X.View.Maximum + step;
            for (var x = Math.Floor(X.View.Minimum/step)*step; x < end; last = x, x += step)
            {
                // Rounding to 15 places removes drift from repeated addition. A value that is not
                // above the previous one after rounding is skipped, so no tick is yielded twice.
                x = Welnovel.Chromatogram.Model.Helpers.NumericExtension.Round(x, 15);
                if (last >= x) continue;

                yield return x;
            }
        }



        /// <summary>
        /// Draws the baseline across the full width, a TicksLength mark at each visible tick, and
        /// four SubTicksLength marks that split each interval between consecutive ticks into
        /// fifths. Positions outside the control are computed but not drawn.
        /// </summary>
        private DrawingGroup DrawTicks(IEnumerable<double> ticks)
        {
            var stroke = new Pen(Foreground.GetCurrentValueAsFrozen() as Brush, 1);
            stroke.Freeze();
            var context = null as DrawingContext;
            var result = new DrawingGroup();
            using (context = result.Open())
            {
                // Positive infinity makes tick > last false for the first tick, so no sub-ticks
                // are drawn before it.
                var last = double.PositiveInfinity;
                context.DrawLine(stroke, new Point(0, 0), new Point(RenderSize.Width, 0));
                foreach (var tick in ticks)
                {
                    var point = X.ValueToPoint(tick);

                    if (X.InSize(point))
                        context.DrawLine(stroke, new Point(point, 0), new Point(point, TicksLength));

                    if (tick > last)
                    {
                        var step = (tick - last)/5;
                        var t = (last + step);
                        while (t < tick)
                        {
                            point = X.ValueToPoint(t);
                            if (X.InSize(point))
                                context.DrawLine(stroke, new Point(point, 0), new Point(point, SubTicksLength));
                            t += step;
                        }
                    }
                    last = tick;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds centred g5 labels for the visible ticks. It returns null as soon as two labels
        /// come closer than MinTicksStep pixels, which tells OnRender to retry with fewer ticks.
        /// </summary>
        private DrawingGroup DrawLabels(IEnumerable<double> ticks)
        {
            // NaN makes the first overlap comparison false, so the first visible label is always
            // accepted.
            var last = double.NaN;
            var group = new DrawingGroup();
            var render = new Helpers.TextRender(this);
            using (var context = group.Open())
            {
                foreach (var tick in ticks)
                {
                    var point = X.ValueToPoint(tick);
                    if (!X.InSize(point)) continue;
                    var text = render.GetFormattedText(tick.ToString("g5", Culture), TextAlignment.Center);
                    var drawing = DrawText(text, new Point(point, 0));
                    var delta = drawing.Bounds.Width/2;
                    if (Orientation == Orientation.Horizontal)
                    {
                        // Horizontal labels advance to the right: if a label's left edge lies left
                        // of the previous right edge plus the gap, the whole set fails.
                        if (last > point - delta)
                            return null;
                        last = point + delta + MinTicksStep;
                    }
                    else
                    {
                        // In vertical orientation the test is mirrored and expects each label at a
                        // smaller position than the one before. Each label is also turned 180
                        // degrees about its anchor.
                        if (last < point + delta)
                            return null;
                        last = point - delta - MinTicksStep;
                        drawing.Transform = new RotateTransform(180, point, _textHeight/2);
                    }
                    drawing.Freeze();
                    context.DrawDrawing(drawing);
                }
            }
            return group;
        }

        /// <summary>
        /// Draws the caption on a Background box. Horizontally it is moved flush against the far
        /// end of the axis; vertically it stays at the start and is turned 180 degrees about its
        /// own centre.
        /// </summary>
        private DrawingGroup DrawLabel(string label)
        {
            var group = new DrawingGroup();
            using (var context = group.Open())
            {
                var render = new Helpers.TextRender(this);
                var text = DrawText(render.GetFormattedText(label, TextAlignment.Left), new Point(0, 0), Background);
                if (Orientation == Orientation.Horizontal)
                {
                    text.Transform = new TranslateTransform(RenderSize.Width - text.Bounds.Width, 0);
                }
                else
                {
                    text.Transform = new RotateTransform(180, text.Bounds.Width/2, _textHeight/2);
                }
                text.Freeze();
                context.DrawDrawing(text);
            }
            return group;
        }

        /// <summary>
        /// Tries tick counts from one per 10 pixels downwards, removing a third each time (at least
        /// one), until DrawLabels finds no overlap. That pass draws the labels, caption and ticks
        /// and then stops. For a width of 300 the counts are 30, 20, 14, 10, 7, 5, 4, 3, 2 and 1.
        /// If even a single tick can't be labelled, only the transparent background is drawn.
        /// </summary>
        protected override void OnRender(DrawingContext context)
        {
            // Nothing is drawn for an empty size or for a range that is zero or negative, which
            // also keeps CalcTicks from getting a non-positive step.
            if (RenderSize.IsEmpty || X.View.Range <= 0) return;

            // The transparent fill makes the whole axis area hit-testable, so drag and wheel input
            // work between ticks.
            context.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));

            for (var count = (int) (RenderSize.Width/MinTicksStep); count > 0; count -= Math.Max(count/3, 1))
            {
                // Turned into an array because both DrawLabels and DrawTicks enumerate the same
                // ticks.
                var ticks = CalcTicks(count).ToArray();

                #region draw Label

                var drawing = DrawLabels(ticks);

                if (drawing == null) continue;

                // Moves the labels down below the tick marks.
                drawing.Transform = new TranslateTransform(0, TicksLength);
                drawing.Freeze();
                context.DrawDrawing(drawing);

                if (!string.IsNullOrEmpty(Label))
                {
                    drawing = DrawLabel(" " + Label);
                    drawing.Transform = new TranslateTransform(0, TicksLength);
                    drawing.Freeze();
                    context.DrawDrawing(drawing);
                }

                #endregion

                drawing = DrawTicks(ticks);
                drawing.Freeze();
                context.DrawDrawing(drawing);
                break;
            }
        }

        /// <summary>
        /// A double-click sends ViewAll to the view inside a BeginInit/EndInit pair. A single press
        /// starts a drag that keeps the Minimum captured at the press and adds the value difference
        /// between the press point and the current pointer. For example, if the press point maps to
        /// 20 and the pointer now maps to 25, Minimum becomes its pressed value minus 5.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled) return;
            if (e.ClickCount >= 2)
            {
                e.Handled = true;
                X.View.BeginInit(ChartCommands.ViewAll);
                X.View.EndInit(ChartCommands.ViewAll);
                return;
            }
            e.Handled = true;
            var value = X.View.Minimum;
            var p = e.GetPosition(this).X;
            DragDropHandler.Start(this, (drag, action) => { X.View.Minimum = value + X.PointToValue(p) - X.PointToValue(drag.X); });
        }

        /// <summary>
        /// Wheel zooming is left to X, which gets the pointer position and the wheel delta. The
        /// event is marked handled before it goes further.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Handled) return;
            e.Handled = true;
            X.OnMouseWheel(e.GetPosition(this).X, e.Delta);
        }

        /// <summary>
        /// Any property change on the bound view redraws the axis.
        /// </summary>
        protected void OnViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        #region View Dependency Property

        /// <summary>
        /// Changing View moves the PropertyChanged subscription from the old view to the new one;
        /// removing before adding keeps a repeated assignment from subscribing twice. Coercion
        /// replaces null with a new View and hands it to X. It also binds the tooltip to Maximum,
        /// Range and Minimum: top to bottom for a vertical axis, and as minimum, range, maximum
        /// from left to right for a horizontal one.
        /// </summary>
        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof (View), typeof (Axis),
                                        new FrameworkPropertyMetadata(null,
                                                                      FrameworkPropertyMetadataOptions.AffectsRender,
                                                                      (o, e) =>
                                                                          {
                                                                              var axis = (Axis) o;
                                                                              var n = e.OldValue as INotifyPropertyChanged;
                                                                              if (n != null)
                                                                                  n.PropertyChanged -= axis.OnViewPropertyChanged;
                                                                              n = e.NewValue as INotifyPropertyChanged;
                                                                              if (n == null) return;
                                                                              n.PropertyChanged -= axis.OnViewPropertyChanged;
                                                                              n.PropertyChanged += axis.OnViewPropertyChanged;
                                                                          }, (o, v) =>
                                                                                 {
                                                                                     var axis = (Axis) o;
                                                                                     var view = (v as View) ?? new View();
                                                                                     axis.X.View = view;
                                                                                     var binding = new MultiBinding
                                                                                                       {
                                                                                                           Converter = new ObjectsToFormatStringConverter(),
                                                                                                           ConverterParameter = axis.Orientation == Orientation.Vertical ?
                                                                                                                                    "↑  {0:g5}\n\n↕  {1:g5}\n\n↓  {2:g5}" :
                                                                                                                                    "←  {2:g5}        ↔  {1:g5}        {0:g5}  →"
                                                                                                       };
                                                                                     binding.Bindings.Add(new Binding("Maximum") {Source = view});
                                                                                     binding.Bindings.Add(new Binding("Range") {Source = view});
                                                                                     binding.Bindings.Add(new Binding("Minimum") {Source = view});
                                                                                     BindingOperations.SetBinding(axis._tooltip, ContentControl.ContentProperty, binding);
                                                                                     return view;
                                                                                 }));

        #endregion

        #region Label Dependency Property

        /// <summary>
        /// Changing the caption text redraws the axis.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof (string), typeof (Axis),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion
    }
}

/*
 * Lays out device elements on a panel where each child's position is stored as attached X and Y
 * values measured from the panel centre. Those values are clamped so the element stays inside,
 * then turned into an arrange rectangle shifted by the panel's Offset. The panel also accepts
 * dragged devices, moving them in from their old panel. It builds connection lines between two
 * connectors clicked in turn, binding line ends to the connectors and recording lines between
 * chromatograph devices in MnemoState. Static helpers convert between screen coordinates and
 * centre-based coordinates, and a small converter chooses the line colour.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.UI.Common.Helpers;

namespace Welnovel.Panel.UI.Mnemo
{
    public class ChannelPanel : System.Windows.Controls.Panel
    {
        /// <summary>
        /// Shared by every panel; line strokes are set to this brush on mouse leave.
        /// </summary>
        public static Brush ConnectionLineBrush = new SolidColorBrush(Color.FromArgb(255, 0, 150, 255));

        /// <summary>
        /// Stroke applied to a line while the mouse is over it.
        /// </summary>
        public static Brush ConnectionLineBrushActive = new SolidColorBrush(Colors.DeepPink);

        /// <summary>
        /// Right-click deletion of connection lines works only while this is true.
        /// </summary>
        public static DependencyProperty IsEditModeProperty = DependencyProperty.Register(
            "IsEditMode",
            typeof(bool),
            typeof(ChannelPanel),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Added to every device rectangle; changing it re-arranges all children at once.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register(
                "Offset",
                typeof(Point),
                typeof(ChannelPanel),
                new FrameworkPropertyMetadata(new Point(0, 0), OffsetChanged));
        public static readonly DependencyProperty IsVerticalStretchProperty = DependencyProperty.RegisterAttached(
            "IsVerticalStretch",
            typeof(bool),
            typeof(FrameworkElement));

        /// <summary>
        /// Horizontal position relative to the panel centre in panel units, positive to the right;
        /// every change passes through SetX, which clamps and re-arranges.
        /// </summary>
        public static readonly DependencyProperty XProperty = DependencyProperty.RegisterAttached(
            "X",
            typeof(double),
            typeof(FrameworkElement),
            new PropertyMetadata((double)new Random(500).Next(), XChangedCallBack));

        public static readonly DependencyProperty YProperty = DependencyProperty.RegisterAttached(
            "Y",
            typeof(double),
            typeof(FrameworkElement),
            new PropertyMetadata((double)new Random(500).Next(), YChangedCallBack));

        /// <summary>
        /// A step of 1 makes the rounding in the Calc helpers snap to whole units.
        /// </summary>
        public static uint XStep => 1;

        public static uint YStep => 1;

        private const int CONNECTION_LINE_WIDTH = 6;

        /// <summary>
        /// Connector clicked first and waiting for a partner; null when no connection is in
        /// progress.
        /// </summary>
        private MnemoConnector _connector;

        public ChannelPanel()
        {
            AllowDrop = true;
            DragOver += PanelDragOver;
            Drop += PanelDrop;
            Loaded += PanelLoaded;
            SizeChanged += PanelSizeChanged;
        }

        private void PanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Positions are relative to the centre, so a new size moves the centre and every child
            // must be placed again.
            ArrangeOverride(new Size(ActualWidth, ActualHeight));
        }

        public static ChannelPanel GetMain(FrameworkElement child)
        {
            // Walks up the visual tree to the nearest ChannelPanel flagged IsMain and throws if
            // there is none, so callers never receive null.
            var main = Welnovel.Panel.UI.Common.Helpers.VisualTreeHelperExtension.GetVisualParent<ChannelPanel>(child,
                cp => cp.IsMain);

            if (main == null)
            {
                throw new Exception("There is no main ChannelPanel");
            }

            return main;
        }

        /// <summary>
        /// Marks the root panel that GetMain and GetPosition stop at.
        /// </summary>
        public bool IsMain { get; set; }

        public bool IsEditMode
        {
            get => (bool)GetValue(IsEditModeProperty);

            set => SetValue(IsEditModeProperty, value);
        }

        private static void OffsetChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var panel = dependencyObject as ChannelPanel;

            // Re-places children immediately so the new offset shows without waiting for a layout
            // pass.
            panel?.ArrangeOverride(new Size(panel.ActualWidth, panel.ActualHeight));
        }

        public Point Offset
        {
            get { return (Point)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>
        /// Called once per connector click. The first click stores a pending connector, and a
        /// second click on the same one cancels. A click on another connector with the same data
        /// context moves the pending choice, and any other connector completes a line to the
        /// pending one. A non-empty lineId marks a line being restored: it is tagged but not
        /// recorded in MnemoState again.
        /// </summary>
        public void AddConnectionPoint(MnemoConnector connector, string lineId = "")
        {
            if (_connector == connector)
            {
                _connector = null;
                connector.IsWaitingForConnect = false;
                return;
            }

            // Both connectors belong to the same device, so no line is made; the newer connector
            // becomes the pending one instead.
            if (_connector != null && _connector.DataContext != null && _connector.DataContext == connector.DataContext)
            {
                _connector.IsWaitingForConnect = false;
                _connector = connector;
                connector.IsWaitingForConnect = true;
                return;
            }

            if (_connector == null)
            {
                _connector = connector;
                connector.IsWaitingForConnect = true;
                return;
            }

            // From here on, two connectors of different devices are joined by a new line.
            var line = new ConnectionLine { StrokeThickness = CONNECTION_LINE_WIDTH };

            var shadow = Application.Current.FindResource("MnemoShadowEffect") as DropShadowEffect;
            if (shadow != null)
            {
                line.Effect = shadow;
            }

            if (lineId != "")
            {
                line.Tag = lineId;
            }

            line.MouseEnter += (a, c) => line.Stroke = ConnectionLineBrushActive;
            line.MouseLeave += (a, c) => line.Stroke = ConnectionLineBrush;
            // Right-click removes the line's record from the saved state, matched by its Tag id,
            // and removes the line from the panel; a line with no recorded id is only removed from
            // the panel.
            line.MouseRightButtonDown += (a, c) =>
                    {
                        if (!IsEditMode)
                        {
                            return;
                        }
                        MnemoConnectionStateData connection = MnemoState.Instance.Connections.Where(con => con.Id == (String)line.Tag).FirstOrDefault();
                        if (connection != null)
                            MnemoState.Instance.Connections.Remove(connection);
                        Children.Remove(line);
                    };

            // Keeps lines drawn above devices, which use the default z-index.
            SetZIndex(line, 1000);

            // The first end follows the newly clicked connector and the second end follows the
            // pending one, so moving either device drags its line end along.
            var x1Binding = new Binding("ConnectionPoint.X") { Source = connector };
            line.SetBinding(ConnectionLine.X1Property, x1Binding);

            var y1Binding = new Binding("ConnectionPoint.Y") { Source = connector };
            line.SetBinding(ConnectionLine.Y1Property, y1Binding);

            var orientation1Binding = new Binding("Orientation") { Source = connector };

            line.SetBinding(ConnectionLine.Orientation1Property, orientation1Binding);

            var x2Binding = new Binding("ConnectionPoint.X") { Source = _connector };
            line.SetBinding(ConnectionLine.X2Property, x2Binding);

            var y2Binding = new Binding("ConnectionPoint.Y") { Source = _connector };
            line.SetBinding(ConnectionLine.Y2Property, y2Binding);

            var orientation2Binding = new Binding("Orientation") { Source = _connector };

            line.SetBinding(ConnectionLine.Orientation2Property, orientation2Binding);
            var strokeBinding1 = new Binding("Fill")
            {
                Mode = BindingMode.TwoWay,
                Source = (object)_connector
            };
            line.SetBinding(Shape.StrokeProperty, orientation2Binding);
            var strokeBinding2 = new Binding("Fill")
            {
                Mode = BindingMode.TwoWay,
                Source = (object)connector
            };

            // The stroke combines both connectors' Fill through MultiConverter: red if either is
            // red, otherwise the pending connector's fill.
            var strokeMultiBinding = new MultiBinding()
            {
                Mode = BindingMode.TwoWay
            };

            strokeMultiBinding.Bindings.Add(strokeBinding1);
            strokeMultiBinding.Bindings.Add(strokeBinding2);
            strokeMultiBinding.Converter = new MultiConverter();


            line.SetBinding(Shape.StrokeProperty, strokeMultiBinding);

            var chrom1 = connector.DataContext as ChromatographDevice;
            var chrom2 = _connector.DataContext as ChromatographDevice;

            // Only new lines between two chromatograph devices are recorded; each record gets a
            // fresh GUID that also becomes the line's Tag, plus device names and connector
            // indexes.
            if (chrom1 != null && chrom2 != null && lineId == "")
            {

                lineId = Guid.NewGuid().ToString();
                line.Tag = lineId;
                MnemoState.Instance.Connections.Add(new MnemoConnectionStateData()
                {
                    Id = lineId,
                    Point1Device = chrom1.FullName,
                    Point1Connector = ConnectorIndex(connector),
                    Point2Device = chrom2.FullName,
                    Point2Connector = ConnectorIndex(_connector)
                });
            }

            Children.Add(line);

            // Clears the pending state so that the next click starts a new connection.
            _connector.IsWaitingForConnect = false;
            _connector = null;
        }

        /// <summary>
        /// Position of the connector in its owning device's Connectors list. Falls back to 0 when
        /// there is no owning device or the connector is not listed, so a fallback cannot be told
        /// apart from the first connector.
        /// </summary>
        private static uint ConnectorIndex(MnemoConnector connector)
        {
            var device = Welnovel.Panel.UI.Common.Helpers.VisualTreeHelperExtension.GetVisualParent<MnemoDeviceBase>(connector);
            if (device == null)
            {
                return 0;
            }
            int index = device.Connectors.ToList().IndexOf(connector);
            if (index >= 0)
            {
                return ((uint)index);
            }
            else
            {
                return 0;
            }
        }

        public void RemoveConnectionById(string id)
        {
            // Finds the first connection line whose Tag equals id.
            foreach (var child in
                from child in Children.Cast<object>()
                                      .Select(child => new { child, connectionLine = child as ConnectionLine })
                                      .Where(a => a.connectionLine != null)
                where (string)child.connectionLine.Tag == id
                select child.child)
            {
                Children.Remove((UIElement)child);
                // Stops right after removing, since changing Children would break the running
                // enumeration; at most one line goes per call.
                break;
            }
        }

        private void PanelLoaded(object sender, RoutedEventArgs e)
        {
            // Runs once real sizes are known, so children are placed against the actual centre.
            ArrangeOverride(new Size(((FrameworkElement)sender).ActualWidth, ((FrameworkElement)sender).ActualHeight));
        }

        private void PanelDrop(object sender, DragEventArgs e)
        {
            // The device hosting this panel, if any; a device dropped into its own panel is
            // ignored further down.
            var thisNode = VisualTreeHelperExtension.GetVisualParent<MnemoDeviceBase>(this);
            e.Handled = true;
            var formats = e.Data.GetFormats();
            // Only the first data format is read, and anything that is not a MnemoDeviceBase is
            // ignored.
            var dragDropElement = e.Data.GetData(formats[0]) as MnemoDeviceBase;
            if (dragDropElement == null)
                return;

            if (dragDropElement == thisNode)
                return;

            ((System.Windows.Controls.Panel)dragDropElement.Parent).Children.Remove(dragDropElement);
            Children.Add(dragDropElement);

            // After the Add above, the parent is this panel, so the drop point is converted
            // relative to its centre. Example: in a 400 by 300 panel, a drop at (250, 100) gives X
            // 50 and Y -50.
            var p = e.GetPosition(this);
            var newX = CalcVirtualX((ChannelPanel)dragDropElement.Parent, p.X);
            var newY = CalcVirtualY((ChannelPanel)dragDropElement.Parent, p.Y);

            ChannelPanel.SetX(dragDropElement, newX);
            ChannelPanel.SetY(dragDropElement, newY);
            // Places the element at the drop point in a 150 by 150 box straight away, until the
            // next arrange pass.
            dragDropElement.Arrange(new Rect(p, new Size(150, 150)));

            var device = DataContext as ChromatographDevice;
            if (device == null)
            {
                dragDropElement.ParentDeviceId = "";
                return;
            }
            // Records the hosting device as protocol name plus index; a panel without a device
            // context clears the id instead.
            dragDropElement.ParentDeviceId = device.ProtocolName + device.Index;
        }

        private static void PanelDragOver(object sender, DragEventArgs e)
        {
            // Only payloads of MnemoDeviceBase's drag container type show a drop cursor; all
            // others get None.
            e.Effects = e.Data.GetDataPresent(typeof(MnemoDeviceDragDropContainer)) ?
                                DragDropEffects.Scroll | DragDropEffects.Move | DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// Static, so it holds the size passed to the most recent measure of any ChannelPanel; SetX
        /// and SetY arrange with it.
        /// </summary>
        private static Size _panelSize;

        protected override Size MeasureOverride(Size availableSize)
        {
            _panelSize = availableSize;
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Devices get their centre-based rectangle, while every other child, such as a
            // connection line, spans the whole panel so its coordinates are panel coordinates.
            foreach (FrameworkElement control in Children)
            {
                if (control is MnemoDeviceBase)
                {
                    var rect = CalcElementRect(finalSize, control);
                    control.Arrange(rect);
                }
                else
                {
                    var rect = new Rect(0, 0, ActualWidth, ActualHeight);
                    control.Arrange(rect);
                }
            }

            return finalSize;
        }

        public static bool GetIsVerticalStretch(FrameworkElement element)
        {
            return (bool)element.GetValue(IsVerticalStretchProperty);
        }

        public static void SetIsVerticalStretch(FrameworkElement element, bool value)
        {
            element.SetValue(IsVerticalStretchProperty, value);
        }

        /// <summary>
        /// Routes every change through SetX for clamping. When the clamped value differs, this
        /// callback runs once more, and that second pass stores the same value, so no further
        /// change is raised.
        /// </summary>
        private static void XChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetX((FrameworkElement)d, (double)e.NewValue);
        }

        internal static double GetX(FrameworkElement element)
        {
            return (double)element.GetValue(XProperty);
        }

        internal static void SetX(FrameworkElement element, double value)
        {
            // Without a panel parent, the value is not stored at all.
            var panel = element.Parent as System.Windows.Controls.Panel;
            if (panel == null)
            {
                return;
            }

            // The bounds keep the element's whole width inside the panel. Example: for a panel 400
            // wide and an element 100 wide, minX = 50 - 200 = -150 and maxX = 350 - 200 = 150. Min
            // and Max keep the range ordered when the element is wider than the panel.
            double minX = CalcVirtualX(panel, GetCenterX(panel) - (panel.ActualWidth / 2) + (element.Width / 2));
            double maxX = CalcVirtualX(panel, GetCenterX(panel) + (panel.ActualWidth / 2) - (element.Width / 2));
            double x = value.ToRange(Math.Min(minX, maxX), Math.Max(minX, maxX));
            element.SetValue(XProperty, x);

            // Re-arranges the element at once so the clamped position shows without waiting for a
            // layout pass.
            element.Arrange(CalcElementRect(_panelSize, element));
        }

        private static void YChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetY((FrameworkElement)d, (double)e.NewValue);
        }

        internal static double GetY(FrameworkElement element)
        {
            return (double)element.GetValue(YProperty);
        }

        internal static void SetY(FrameworkElement element, double value)
        {
            var panel = element.Parent as System.Windows.Controls.Panel;
            if (panel == null)
            {
                return;
            }

            // The same clamp applied vertically, using heights.
            double minY = CalcVirtualY(panel, GetCenterY(panel) - (panel.ActualHeight / 2) + (element.Height / 2));
            double maxY = CalcVirtualY(panel, GetCenterY(panel) + (panel.ActualHeight / 2) - (element.Height / 2));
            double y = value.ToRange(Math.Min(minY, maxY), Math.Max(minY, maxY));
            element.SetValue(YProperty, y);

            element.Arrange(CalcElementRect(_panelSize, element));
        }

        /// <summary>
        ///     Calculation of rectangle for element to place into panel
        /// </summary>
        protected static Rect CalcElementRect(Size panelSize, FrameworkElement element)
        {
            // A detached element gets a fixed placeholder box.
            if (element.Parent == null)
            {
                return new Rect(100, 100, 100, 100);
            }

            var parent = (System.Windows.Controls.Panel)element.Parent;

            var offset = new Point(0, 0);

            try
            {
                // Read dynamically so that any parent panel type exposing Offset works; a parent
                // without one throws at runtime and the offset stays zero.
                offset = ((dynamic)parent).Offset;
            }
            catch
            {
            }

            double virtualX = GetX(element);
            double virtualY = GetY(element);

            // An unset size counts as 150, and the size never goes below the element's minimum.
            double elementWidth = Math.Max(double.IsNaN(element.Width) ? 150 : element.Width, element.MinWidth);
            double elementHeight = Math.Max(double.IsNaN(element.Height) ? 150 : element.Height, element.MinHeight);

            double elementHalfWidth = elementWidth / 2;
            double elementHalfHeight = elementHeight / 2;

            // The centre position minus half the size gives the left edge, clamped so at least
            // half the element stays in view, then shifted by Offset. Example: panel 400 wide, X
            // 50, width 100: 200 + 50 - 50 = 200, which lies within 0..350, so the left edge is
            // 200.
            double pX =
                (CalcX(parent, virtualX) - elementHalfWidth).ToRange(0, parent.ActualWidth - elementHalfWidth) + offset.X;
            double pY =
                (CalcY(parent, virtualY) - elementHalfHeight).ToRange(0, parent.ActualHeight - elementHalfHeight) + offset.Y;

            return new Rect(pX, pY, elementWidth, elementHeight);
        }

        protected static Size GetElementSizeWithScale(FrameworkElement element)
        {
            return new Size(element.ActualWidth, element.ActualHeight);
        }

        public static double GetCenterX(FrameworkElement panel)
        {
            return panel.ActualWidth / 2;
        }

        public static double GetCenterY(FrameworkElement panel)
        {
            return panel.ActualHeight / 2;
        }

        public static double CalcSteppedX(double virtualX)
        {
            // Rounds to the nearest multiple of the step; with a step of 1 that is the nearest
            // whole number.
            return Math.Round(virtualX / XStep) * XStep;
        }

        public static double CalcSteppedY(double virtualY)
        {
            return Math.Round(virtualY / YStep) * YStep;
        }

        public static double CalcX(System.Windows.Controls.Panel panel, double virtualX)
        {
            // Inverse of CalcVirtualX without rounding: centre-based value back to a panel
            // coordinate.
            return GetCenterX(panel) + virtualX;
        }

        public static double CalcY(System.Windows.Controls.Panel panel, double virtualY)
        {
            return GetCenterY(panel) + virtualY;
        }

        public static double CalcVirtualX(System.Windows.Controls.Panel panel, double x)
        {
            double center = GetCenterX(panel);
            // Example: for a panel 400 wide, x 173.6 gives round(173.6 - 200) = -26.
            return Math.Round((x - center) / XStep) * XStep;
        }

        public static double CalcVirtualY(System.Windows.Controls.Panel panel, double y)
        {
            double center = GetCenterY(panel);
            return Math.Round((y - center) / YStep) * YStep;
        }


        /// <summary>
        /// Adds the visual offsets of the child and of each ancestor below the main panel, giving a
        /// point in main panel coordinates plus offset; without a main panel, it sums all the way
        /// to the root.
        /// </summary>
        public static Point GetPosition(FrameworkElement child, Point offset)
        {
            var offs = VisualTreeHelper.GetOffset(child);

            var p = new Point(offs.X, offs.Y);
            p.X += offset.X;
            p.Y += offset.Y;

            var t = VisualTreeHelper.GetParent(child) as FrameworkElement;
            while (t != null)
            {
                // The main panel's own offset is left out, because results are relative to it.
                if (t is ChannelPanel && ((ChannelPanel)t).IsMain)
                {
                    break;
                }

                var o = VisualTreeHelper.GetOffset(t);
                p.X += o.X;
                p.Y += o.Y;

                t = VisualTreeHelper.GetParent(t) as FrameworkElement;
            }

            return p;
        }
    } //end of class ChannelPanel

    internal static class DoubleExtension
    {
        /// <summary>
        /// Clamps source to min..max; for example, 5 with range 0..3 gives 3, and -1 gives 0.
        /// </summary>
        public static double ToRange(this double source, double min, double max)
        {
            if (source < min)
            {
                return min;
            }

            if (source > max)
            {
                return max;
            }


            return source;
        }
    }

    class MultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns the first value that is a pure red SolidColorBrush, otherwise the first value,
        /// so red on either connector decides the line colour.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (var value in values)
            {
                if (value is SolidColorBrush)
                {
                    SolidColorBrush slc = (SolidColorBrush)value;
                    if (slc.Color == Colors.Red)
                    {
                        return value;
                    }
                }
            }

            return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Writes the same brush back to every source binding, one slot per target type.
            Brush[] brushes = new Brush[targetTypes.Length];

            for (int i = 0; i < brushes.Length; i++)
            {
                brushes[i] = (Brush)value;
            }
            return brushes;
        }
    }
}

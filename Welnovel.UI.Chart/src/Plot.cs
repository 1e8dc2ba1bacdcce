/*
 * Abstract base for a bitmap chart canvas whose two axes map between pixels and data values
 * through X and Y, each backed by a bindable View. Setting ViewX or ViewY swaps the
 * PropertyChanged subscription and pushes the View into the matching ViewHelper; any change on a
 * bound View redraws the plot and refreshes MousePosition. Class-level command bindings handle
 * copy to clipboard, view-all, zoom and pan, while mouse clicks re-fit the view, restore children,
 * or drag the topmost child hit. LastViewCommand remembers the last view-fitting command so
 * ViewState can save it and ViewLast can replay it. Derived plots draw into Bitmap with the
 * clipped Render* helpers, and outside code can draw through the Render event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart.Helpers;

namespace Welnovel.UI.Chart
{
    [DesignTimeVisible(false)]
    public abstract class Plot : BitmapCanvas
	{
		/// <summary>
		/// Axis mappers shared by rendering, mouse handling and commands; their View is always the
		/// same object as ViewX/ViewY, set by the coerce callbacks.
		/// </summary>
		protected readonly ViewHelper X;
		protected readonly ViewHelper Y;
		/// <summary>
		/// Replayed by ViewLast and saved by ViewState; null means the current view came from
		/// manual navigation and nothing should be replayed.
		/// </summary>
		protected RoutedCommand LastViewCommand = ChartCommands.ViewAll;

	    #region DP.

	    public static readonly DependencyProperty ViewXProperty =
		    DependencyProperty.Register(
			    "ViewX",
			    typeof (View),
			    typeof (Plot),
			    new FrameworkPropertyMetadata(null,
				                              FrameworkPropertyMetadataOptions.AffectsRender,
				                              (o, e) =>
				                                  {
					                                  // The change callback moves this plot's
					                                  // PropertyChanged handler from the old View to the
					                                  // new one, so edits to a detached View no longer
					                                  // redraw this plot.
					                                  var plot = (Plot) o;
					                                  var ondemand = e.OldValue as INotifyPropertyChanged;
					                                  if (ondemand != null)
					                                      ondemand.PropertyChanged -= plot.OnViewPropertyChanged;
					                                  ondemand = e.NewValue as INotifyPropertyChanged;
					                                  if (ondemand == null)
						                                  return;
					                                  // Removing before adding ensures the handler is
					                                  // attached at most once to this View.
					                                  ondemand.PropertyChanged -= plot.OnViewPropertyChanged;
					                                  ondemand.PropertyChanged += plot.OnViewPropertyChanged;
				                                  },
				                              (o, v) =>
				                                  {
					                                  var plot = (Plot) o;
					                                  // Null is never stored: coerce substitutes a fresh
					                                  // View, and pushing it into X here keeps X.View and
					                                  // ViewX the same object.
					                                  var x = (View) v ?? new View();
					                                  plot.X.View = x;
					                                  plot.UpdateMousePosition();
					                                  return x;
				                                  }));

	    /// <summary>
	    /// Same wiring as ViewX, for the vertical axis and Y.
	    /// </summary>
	    public static readonly DependencyProperty ViewYProperty =
		    DependencyProperty.Register(
			    "ViewY",
			    typeof (View),
			    typeof (Plot),
			    new FrameworkPropertyMetadata(null,
				                              FrameworkPropertyMetadataOptions.AffectsRender,
				                              (o, e) =>
				                                  {
					                                  var plot = (Plot) o;
					                                  var ondemand = e.OldValue as INotifyPropertyChanged;
					                                  if (ondemand != null)
					                                      ondemand.PropertyChanged -= plot.OnViewPropertyChanged;
					                                  ondemand = e.NewValue as INotifyPropertyChanged;
					                                  if (ondemand == null)
						                                  return;
					                                  ondemand.PropertyChanged -= plot.OnViewPropertyChanged;
					                                  ondemand.PropertyChanged += plot.OnViewPropertyChanged;
				                                  },
				                              (o, v) =>
				                                  {
					                                  var plot = (Plot) o;
					                                  var y = (View) v ?? new View();
					                                  plot.Y.View = y;
					                                  plot.UpdateMousePosition();
					                                  return y;
				                                  }));

	    /// <summary>
	    /// Reuses Control's Foreground property so the plot takes a brush the same way a control
	    /// does.
	    /// </summary>
	    public static readonly DependencyProperty ForegroundProperty =
		    Control.ForegroundProperty.AddOwner(typeof (Plot));

		/// <summary>
		/// Data coordinates under the mouse, not pixels; written by UpdateMousePosition.
		/// </summary>
		public static readonly DependencyProperty MousePositionProperty =
			DependencyProperty.Register(
				"MousePosition",
				typeof(Point),
				typeof(Plot));

        #endregion

        #region Command

        static Plot()
	    {
		    // Copy is registered on UserControl rather than Plot, so it renders whichever user
		    // control receives the command to a bitmap.
		    CommandManager.RegisterClassCommandBinding(typeof (UserControl),
		                                               new CommandBinding(ApplicationCommands.Copy,
		                                                                  (sender, e) =>
			                                                                  {
				                                                                  // Clipboard.SetImage can throw while the clipboard
				                                                                  // is busy, so up to three attempts are made 123 ms
				                                                                  // apart; if all three fail, the copy is dropped
				                                                                  // without an error.
				                                                                  for (var count = 0; count < 3; count++)
				                                                                  {
					                                                                  try
					                                                                  {
																						  Clipboard.SetImage(((Visual) sender).RenderAsBitmap(new Point()));
					                                                                  }
					                                                                  catch (Exception)
					                                                                  {
						                                                                  System.Threading.Thread.Sleep(123);
						                                                                  continue;
					                                                                  }
					                                                                  break;
				                                                                  }
		                                                                  }));

		    CommandManager.RegisterClassCommandBinding(typeof (Plot),
		                                               new CommandBinding(ChartCommands.ViewAllX,
		                                                                  (sender, e) =>
			                                                                  {
				                                                                  ((Plot) sender).ViewAllX();
		                                                                  }));

		    CommandManager.RegisterClassCommandBinding(typeof (Plot),
		                                               new CommandBinding(ChartCommands.ViewAllY,
		                                                                  (sender, e) =>
			                                                                  {
				                                                                  ((Plot) sender).ViewAllY();
		                                                                  }));

		    CommandManager.RegisterClassCommandBinding(typeof (Plot),
		                                               new CommandBinding(ChartCommands.ViewAll,
		                                                                  (sender, e) =>
			                                                                  {
				                                                                  ((Plot) sender).ViewAll();
		                                                                  }));

		    // Zoom divides or multiplies Range by ZoomFactor (2) and leaves Minimum alone, so it
		    // zooms about the low end: view 0..100 becomes 0..50 on ZoomInX.
		    CommandManager.RegisterClassCommandBinding(typeof (Plot),
		                                               new CommandBinding(ChartCommands.ZoomInX,
		                                                                  (sender, e) =>
			                                                                  {
				                                                                  ((Plot) sender).X.View.Range /= ZoomFactor;
		                                                                  }));

		    CommandManager.RegisterClassCommandBinding(typeof (Plot),
		                                               new CommandBinding(ChartCommands.ZoomOutX,
		                                                                  (sender, e) =>
			                                                                  {
				                                                                  ((Plot) sender).X.View.Range *= ZoomFactor;
		                                                                  }));

		    CommandManager.RegisterClassCommandBinding(typeof(Plot),
			                                           new CommandBinding(ChartCommands.ZoomInY, 
				                                           (sender, e) =>
					                                           {
						                                           ((Plot) sender).Y.View.Range /= ZoomFactor;
					                                           }));

		    CommandManager.RegisterClassCommandBinding(typeof (Plot),
		                                               new CommandBinding(ChartCommands.ZoomOutY, 
		                                               (sender, e) =>
			                                               {
				                                               ((Plot) sender).Y.View.Range *= ZoomFactor;
		                                               }));

		    // A pan step is Range/MoveFactor, a fifth of the window: MoveLeft turns 0..100 into
		    // 20..120, so the data slides left on screen.
		    CommandManager.RegisterClassCommandBinding(typeof (Plot),
		                                               new CommandBinding(ChartCommands.MoveLeft, 
		                                               (sender, e) =>
			                                               {
				                                               var x = ((Plot) sender).X.View;
				                                               x.Minimum += x.Range/MoveFactor;
		                                               }));

		    CommandManager.RegisterClassCommandBinding(typeof (Plot),
		                                               new CommandBinding(ChartCommands.MoveRight, 
		                                               (sender, e) =>
			                                               {
				                                               var x = ((Plot) sender).X.View;
				                                               // MoveRight is the mirror step: 0..100 becomes
				                                               // -20..80.
				                                               x.Minimum -= x.Range/MoveFactor;
		                                               }));

		    // Y is inverted, so MoveUp lowers Minimum to slide the data up: 0..100 becomes
		    // -20..80, and value 0 moves from the bottom edge to 20% up.
		    CommandManager.RegisterClassCommandBinding(typeof (Plot),
		                                               new CommandBinding(ChartCommands.MoveUp, 
		                                               (sender, e) =>
			                                               {
				                                               var y = ((Plot) sender).Y.View;
				                                               y.Minimum -= y.Range/MoveFactor;
		                                               }));

		    CommandManager.RegisterClassCommandBinding(typeof (Plot),
		                                               new CommandBinding(ChartCommands.MoveDown, 
		                                               (sender, e) =>
			                                               {
				                                               var y = ((Plot) sender).Y.View;
				                                               // MoveDown raises Minimum, e.g. 0..100 becomes
				                                               // 20..120, sliding the data down.
				                                               y.Minimum += y.Range/MoveFactor;
		                                               }));
	    }

	    #endregion 

		#region Mouse 

		protected Plot()
		{
			// The sizes are delegates, so each mapping reads the current ActualWidth/ActualHeight.
			// Y is inverted because screen y grows downward, which puts Maximum at pixel 0.
			X = new ViewHelper(() => ActualWidth, false);
			Y = new ViewHelper(() => ActualHeight, true);
			// Assigning null runs the coerce callbacks, which create default Views, attach them to
			// X and Y, and subscribe to their changes.
			ViewX = null;
			ViewY = null;
			Focusable = true;
			ClipToBounds = true;
			MouseMove += (sender, args) =>
				{
					UpdateMousePosition();
				};
		}

		internal const int Radius = 5;
		internal const double Tolerance = 5;
		/// <summary>
		/// ZoomFactor multiplies or divides Range per zoom step; MoveFactor divides Range into pan
		/// steps.
		/// </summary>
		internal const double ZoomFactor = 2;
		internal const double MoveFactor = 5;

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) 
        {
			// If the base class or a child already handled the click, the plot does nothing with
			// it.
			base.OnMouseLeftButtonDown(e);
			if (e.Handled)
				return;
			// Any click counts as manual navigation, so no command will be replayed by ViewLast.
			LastViewCommand = null;
			// Click counts are tested from highest down because a triple click also has ClickCount
			// >= 2. A triple click moves children that left the plot area back to their anchored
			// edges, and a double click re-fits both axes.
			if (e.ClickCount >= 3)
			{
				e.Handled = true;
                RestoreZChildren(false);
				return;
			}
			if (e.ClickCount >= 2)
			{
				e.Handled = true;
				ViewAll();
				return;
			}
			UIElement child = null;
			// Hit testing runs from highest Z-index to lowest, so the child drawn on top wins when
			// children overlap.
			foreach (var c in ZChildren.Reverse())
			{
				var result = VisualTreeHelper.HitTest(c, e.GetPosition(c));
				if (result == null || result.VisualHit == null)
					continue;
				child = c;
				break;
			}
			if (child == null)
				return;
			e.Handled = true;
			// The clicked child is raised above all others before it is dragged.
			TopmostChild = child;
			// pos is the child's actual offset and size the free space around it at drag start.
			// Each anchored edge follows the mouse by drag minus start: Left 10 dragged 30 px
			// right becomes 40, and a Right anchor shrinks by the same 30. Unset (NaN) edges stay
			// unset.
			var pos = (Point) VisualTreeHelper.GetOffset(child);
			var size = (Vector) RenderSize - (Vector) child.RenderSize;
			var start = e.GetPosition(this);
			DragDropHandler.Start(this,
				(drag, action) =>
				{
					if (!double.IsNaN(Canvas.GetLeft(child)))
						Canvas.SetLeft(child, pos.X - start.X + drag.X);
					if (!double.IsNaN(Canvas.GetTop(child)))
						Canvas.SetTop(child, pos.Y - start.Y + drag.Y);
					if (!double.IsNaN(Canvas.GetRight(child)))
						Canvas.SetRight(child, size.X - pos.X + start.X - drag.X);
					if (!double.IsNaN(Canvas.GetBottom(child)))
						Canvas.SetBottom(child, size.Y - pos.Y + start.Y - drag.Y);
				}
				);
        }

		protected void OnViewPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
	    	// A change on either bound View makes the remembered command stale; ViewAllX/ViewAllY
	    	// record theirs only after their own changes have passed through here.
	    	if (sender == ViewX || sender == ViewY)
	    		LastViewCommand = null;
		    // A notification that reports all properties and carries ChartCommands.ViewAll as
		    // NewValue asks this plot to re-fit the axis that sent it.
		    var args = e as PropertyChangedEventArgsEx;
			if (args != null && 
                    args.IsAllProperties() &&
                    args.NewValue == ChartCommands.ViewAll)
            {
				if (sender == ViewX)
					ViewAllX();
				if (sender == ViewY)
					ViewAllY();
            }
			// Redraw, and recompute MousePosition, because the same pixel now maps to a different
			// value.
			InvalidateVisual();
			UpdateMousePosition();
		}

		#endregion

		#region Id
		public string Id { get; set; }
        #endregion

		#region Properties
		public View ViewX
		{
			get { return (View) GetValue(ViewXProperty); }
			set { SetValue(ViewXProperty, value); }
		}

		public View ViewY
		{
			get { return (View) GetValue(ViewYProperty); }
			set { SetValue(ViewYProperty, value); }
		}

		public Brush Foreground
		{
			get { return (Brush) GetValue(ForegroundProperty); }
			set { SetValue(ForegroundProperty, value); }
		}

		public Point MousePosition
		{
			get { return (Point) GetValue(MousePositionProperty); }
			set { SetValue(MousePositionProperty, value); }
		}

		protected void UpdateMousePosition()
		{
			// An axis with zero size, e.g. before layout, yields NaN in that coordinate.
			var pos = Mouse.GetPosition(this);
			MousePosition = new Point(
				X.PointToValue(pos.X),
				Y.PointToValue(pos.Y)
				);
		}
		#endregion

        #region ViewState
        /// <summary>
        /// Packs LastViewCommand and both Views under their property names into a byte array. The
        /// setter hands the existing ViewX/ViewY objects to PlotViewState.Update instead of
        /// assigning new Views, then replays the restored command.
        /// </summary>
        public virtual byte[] ViewState
        {
            get
            {
                var state = new PlotViewState
                                {
                                    Command = LastViewCommand
                                };
                state.Add(ViewXProperty.Name, ViewX);
                state.Add(ViewYProperty.Name, ViewY);
                return state.Write();
            }
            set
            {
                var state = new PlotViewState();
                state.Read(value);
                state.Update(ViewXProperty.Name, ViewX);
                state.Update(ViewYProperty.Name, ViewY);
                LastViewCommand = state.Command;
                // A restored command such as ViewAll re-fits to the current view; without one, the
                // plot only redraws.
                ViewLast();
            }
        }
        #endregion

        #region ViewAll
        public virtual void ViewAllX()
		{
			// Fix raises change notifications that clear LastViewCommand, so the command is
			// recorded only afterwards. The method is virtual so derived plots can fit to their
			// data.
			X.View.Fix();
			LastViewCommand = ChartCommands.ViewAllX;
		}

		public virtual void ViewAllY()
		{
			Y.View.Fix();
			LastViewCommand = ChartCommands.ViewAllY;
		}

		public void ViewAll()
		{
			// ViewAll is stored last, replacing the ViewAllY left by the second call.
			ViewAllX();
			ViewAllY();
			LastViewCommand = ChartCommands.ViewAll;
		}

		public void ViewLast()
		{
			// Execute targets this plot, which reaches the class bindings registered in the static
			// constructor.
			if (LastViewCommand != null)
				LastViewCommand.Execute(null, this);
			else
				InvalidateVisual();
		}
        #endregion

        #region ZChildren

        public IEnumerable<UIElement> ZChildren
        {
            get 
            {
                // Only enabled children, in ascending ZIndex. OrderBy is stable, so equal ZIndex
                // values keep Children order, and disabled children are never hit-tested, dragged
                // or restored.
                return Children.OfType<UIElement>()
                    .Where(c => c.IsEnabled)
                    .OrderBy(Panel.GetZIndex);
            }
        }

	    /// <summary>
	    /// The getter returns the highest enabled child. The setter puts the value one ZIndex above
	    /// the current top and does nothing for null or when the value is already on top, so ZIndex
	    /// keeps growing with repeated use.
	    /// </summary>
	    public UIElement TopmostChild
	    {
		    get { return ZChildren.LastOrDefault(); }
		    set
			{
				if (value == null)
					return;
				var topmost = TopmostChild;
				if (topmost == null || topmost == value)
					return;
			    Panel.SetZIndex(value, Panel.GetZIndex(topmost) + 1);
		    }
	    }

		/// <summary>
		/// A child is reset when its bounds leave the plot's render area, or always when force is
		/// true. Each Canvas anchor it has set goes to 0, snapping it to the corner it is anchored
		/// to.
		/// </summary>
		public void RestoreZChildren(bool force)
		{
			var rect = new Rect(RenderSize);
			foreach (var child in ZChildren)
			{
				var loc = new Rect((Point) VisualTreeHelper.GetOffset(child), 
					child.RenderSize);
				if (!force &&
						rect.Contains(loc)) 
					continue;
				if (!double.IsNaN(Canvas.GetLeft(child)))
					Canvas.SetLeft(child, 0);
				if (!double.IsNaN(Canvas.GetTop(child)))
					Canvas.SetTop(child, 0);
				if (!double.IsNaN(Canvas.GetRight(child)))
					Canvas.SetRight(child, 0);
				if (!double.IsNaN(Canvas.GetBottom(child)))
					Canvas.SetBottom(child, 0);
			}
		}
		#endregion

		#region Render
		/// <summary>
		/// Scales alpha by saturation, e.g. A 255 at 0.5 gives 127 after truncation, then converts
		/// the color to the int form the bitmap drawing calls take.
		/// </summary>
		protected static int RenderColor(Color color, double saturation = 1.0)
		{
			color.A = (byte) (color.A*saturation);
			return color.ConvertColor();
		}

		protected Rect RenderClip()
		{
		    // The whole bitmap as a Rect, for use as the clip argument of the Render* helpers.
		    return new Rect(0, 0, Bitmap.Width - 0, Bitmap.Height - 0);
		}

		protected void RenderLine(Helpers.LineSegment line, int color, Rect clip)
		{
		    // Only the part of the line inside clip is kept; an empty result means nothing is
		    // drawn. Endpoints are then truncated to whole pixels.
		    line = CohenSutherland.Intersect(line, clip);
			if (line.IsEmpty)
				return;
			Bitmap.DrawLineBresenham(
				(int) line.Point1.X,
				(int) line.Point1.Y,
				(int) line.Point2.X,
				(int) line.Point2.Y,
				color);
		}

		protected void RenderCircle(Point center, int radius, int borderColor, int fillColor, Rect clip)
		{
			// Only the center is tested against clip, so a circle centered near an edge can reach
			// up to radius pixels past it.
			if (!clip.Contains(center))
				return;
			// Fill comes before the outline so the border is drawn on top.
			Bitmap.FillEllipseCentered(
				(int) center.X,
				(int) center.Y,
				radius,
				radius,
				fillColor);
			Bitmap.DrawEllipseCentered(
				(int) center.X,
				(int) center.Y,
				radius,
				radius,
				borderColor);
		}

		protected void RenderRectangle(Rect rect, int borderColor, int fillColor, Rect clip)
		{
		    // Rect is a struct passed by value, so intersecting it leaves the caller's Rect
		    // unchanged.
		    rect.Intersect(clip);
			if (rect.IsEmpty)
				return;
		    // These calls take corner coordinates (left, top, right, bottom), not width and
		    // height.
		    Bitmap.FillRectangle(
                (int) rect.Left,
                (int) rect.Top,
                (int) rect.Right,
                (int) rect.Bottom,
                fillColor);
            Bitmap.DrawRectangle(
                (int) rect.Left,
                (int) rect.Top,
                (int) rect.Right,
                (int) rect.Bottom,
                borderColor);
		}

		protected void RenderText(TextRender textRender, string text, Point point)
		{
			if (string.IsNullOrWhiteSpace(text))
				return;

			// The text is rendered left-aligned into its own bitmap and alpha-blended into Bitmap
			// with its top-left corner at point.
			var bitmap = new WriteableBitmap(textRender.GetBitmap(text, TextAlignment.Left));
			Bitmap.Blit(point, bitmap,
			            new Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight),
			            Colors.White, WriteableBitmapExtensions.BlendMode.Alpha);
		}
		#endregion

        #region OnRender
		/// <summary>
		/// Handlers run after the base rendering and receive the same axis mappers, so they can
		/// convert values to pixels.
		/// </summary>
		public event Action<DrawingContext, ViewHelper, ViewHelper> Render;

		protected override void OnRender(DrawingContext context)
		{
			base.OnRender(context);
			var handler = Render;
			if (handler != null)
				handler.Invoke(context, X, Y);
		}
        #endregion
    }
}

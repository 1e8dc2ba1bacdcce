/*
 * Draws chromatogram channels in a WPF control and lets the user edit them with mouse, keyboard
 * and commands: sample curves, peak baselines, peak fills and labels, time labels and time
 * markers. OnRender paints in two passes, first into a bitmap and then as text through the
 * DrawingContext. The hit-test helpers are shared by OnQueryCursor, which picks the cursor, and
 * OnMouseLeftButtonDown, which picks the action, and the two check targets in nearly the same
 * priority order. Channels that share one ViewY object form one group in ViewsY, so fit, zoom and
 * move act once per shared Y view. Every instance subscribes to four message types, but only the
 * one whose Id is "Main" answers them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart.Helpers;
using LineSegment = Welnovel.UI.Chart.Helpers.LineSegment;

namespace Welnovel.UI.Chart {
/// <summary>
/// Besides the drawing base class, the control implements four message subscriptions, which the
/// constructor registers under the "ChromatogramPlot" key. The double[], Channel[] and
/// ChromatogramPlot[] messages are output buffers that the handlers fill in place.
/// </summary>
[DesignTimeVisible(true)]
public class ChromatogramPlot: Plot,
	ISubscriber<IEnumerable<INumberAdapter>>,
	ISubscriber<double[]>,
	ISubscriber<Channel[]>,
	ISubscriber<ChromatogramPlot[]> {

// ReSharper disable InconsistentNaming
private const string MainId = "Main";
/// <summary>
/// Pixel half-width and depth of the time-label triangles that hang from the top edge. HitTimeLabel
/// also uses it as the height of the clickable band.
/// </summary>
private const int TriangleLeg = 8;
// ReSharper restore InconsistentNaming

public ChromatogramPlot() {
	((INotifyPropertyChanged)Channels).PropertyChanged += (sender, args) => {
		if (args.PropertyName == "Active") {
			ActivePeak = null;
			ChannelWrapper channel = this.Channels.Active;
			if (channel != null) ViewY = channel.ViewY;
			InvalidateVisual();
		}
		if (args.PropertyName == "ActiveOnly") InvalidateVisual();
	};

	// The cursor shape depends on Ctrl (peak creation shows Cross) and Shift (which markers can be
	// hit). WPF asks for the cursor again only when the mouse moves, so pressing or releasing
	// these keys raises QueryCursor by hand; other keys are ignored.
	Action<KeyEventArgs> raiseQueryCursor = args => {
		if (
			args.Key != Key.LeftCtrl && args.Key != Key.RightCtrl &&
			args.Key != Key.LeftShift && args.Key != Key.RightShift
		) return;
		// Raising QueryCursor on this element runs OnQueryCursor, and UpdateCursor then applies
		// the cursor it picked.
		RaiseEvent(new QueryCursorEventArgs(Mouse.PrimaryDevice, args.Timestamp) { RoutedEvent = Mouse.QueryCursorEvent });
		Mouse.UpdateCursor();
	};
	KeyDown += (sender, args) => raiseQueryCursor(args);
	KeyUp += (sender, args) => raiseQueryCursor(args);

	// All four subscriptions use the same key. The handlers below answer only when Id equals
	// MainId.
	MessageAggregator.Subscribe<IEnumerable<INumberAdapter>>(this, "ChromatogramPlot");
	MessageAggregator.Subscribe<double[]>(this, "ChromatogramPlot");
	MessageAggregator.Subscribe<Channel[]>(this, "ChromatogramPlot");
	MessageAggregator.Subscribe<ChromatogramPlot[]>(this, "ChromatogramPlot");

	// The standard tooltip service is switched off so that the name tooltip appears only through
	// SetToolTip, which shows the ToolTipEx set here with timespans of one and two seconds.
	ToolTipService.SetIsEnabled(this, false);
	ToolTip = new ToolTipEx(new TimeSpan(0, 0, 1), new TimeSpan(0, 0, 2));

	// Hides the channel-name tooltip when the pointer leaves. Like every SetToolTip call, this
	// does nothing unless IsEnabledToolTip is set.
	MouseLeave += (sender, args) => this.SetToolTip(null);
}

/// <summary>
/// Registers the dependency properties and the class-wide command bindings. Every property
/// registered here with AffectsRender triggers OnRender when it changes.
/// </summary>
static ChromatogramPlot() {
	// The change callback runs OnActivePeakChanged, which also activates the channel that owns the
	// new peak.
	ActivePeakProperty = DependencyProperty.Register(
		"ActivePeak",
		typeof(Peak),
		typeof(ChromatogramPlot),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
			(o, e) => ((ChromatogramPlot)o).OnActivePeakChanged(e.OldValue as Peak, e.NewValue as Peak)
		)
	);

	// Any new TimeMarkers value is published under "TimeMarkersChanged", so listeners learn of
	// markers that were placed, dragged or cleared on this plot.
	TimeMarkersProperty = DependencyProperty.Register(
		"TimeMarkers",
		typeof(IEnumerable<INumberAdapter>),
		typeof(ChromatogramPlot),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
			(o, e) => MessageAggregator.Publish(e.NewValue as IEnumerable<INumberAdapter>, "TimeMarkersChanged")
		)
	);
	PeakLabelsOrientationProperty = DependencyProperty.Register(
		"PeakLabelsOrientation",
		typeof(Orientation),
		typeof(ChromatogramPlot),
		new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsRender)
	);
	// IsReadOnly reuses the text-box read-only property and defaults to false. When it is set,
	// peak-point hits, peak creation, deletion, splitting and flattening are all disabled.
	IsReadOnlyProperty = TextBoxBase.IsReadOnlyProperty.AddOwner(typeof(ChromatogramPlot));
	ActiveTimeLabelProperty = DependencyProperty.Register(
		"ActiveTimeLabel",
		typeof(TimeLabel),
		typeof(ChromatogramPlot),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender)
	);
	UseLabelsDecimatorProperty = DependencyProperty.Register(
		"UseLabelsDecimator",
		typeof(bool),
		typeof(ChromatogramPlot),
		new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender)
	);

	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ChartCommands.ViewAllStacked,
			(sender, e) => ((ChromatogramPlot)sender).ViewAllStacked()
		)
	);
	// Zoom-in per shared Y view. The view is first fitted to the samples and peaks inside the
	// current X window, and its range is then halved while that fitted minimum stays at the same
	// place on screen (see ZoomY).
	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ChartCommands.ZoomInY,
			(sender, e) => {
				ChromatogramPlot plot = (ChromatogramPlot)sender;
				foreach (var group in plot.ViewsY) {
					View viewY = CalcViewY(group, plot.X.View,
						ViewAllFlags.Samples | ViewAllFlags.AllPeaks
					);
					ZoomY(group.Key, viewY.Minimum, group.Key.Range / 2);
				}
			}
		)
	);
	// Zoom-out doubles the range of each shared Y view, anchored at the same fitted minimum as
	// zoom-in.
	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ChartCommands.ZoomOutY,
			(sender, e) => {
				ChromatogramPlot plot = (ChromatogramPlot)sender;
				foreach (var group in plot.ViewsY) {
					View viewY = CalcViewY(group, plot.X.View,
						ViewAllFlags.Samples | ViewAllFlags.AllPeaks
					);
					ZoomY(group.Key, viewY.Minimum, group.Key.Range * 2);
				}
			}
		)
	);
	// Gives every shared Y view the range of the plot's own Y view, each anchored at its own
	// fitted minimum, so all curves are drawn to one vertical scale.
	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ChartCommands.ZoomEqY,
			(sender, e) => {
				ChromatogramPlot plot = (ChromatogramPlot)sender;
				double range = plot.Y.View.Range;
				foreach (var group in plot.ViewsY) {
					View viewY = CalcViewY(group, plot.X.View,
						ViewAllFlags.Samples | ViewAllFlags.AllPeaks
					);
					ZoomY(group.Key, viewY.Minimum, range);
				}
			}
		)
	);

	// Shifts every shared Y view by a fraction of its range. The groups are collected into a list
	// first so that ForEach can be used on them.
	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ChartCommands.MoveUp,
			(sender, e) =>
				((ChromatogramPlot)sender).ViewsY.ToList().ForEach(group => group.Key.Minimum -= group.Key.Range / MoveFactor)
		)
	);
	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ChartCommands.MoveDown,
			(sender, e) =>
				((ChromatogramPlot)sender).ViewsY.ToList().ForEach(group => group.Key.Minimum += group.Key.Range / MoveFactor)
		)
	);

	// Copies the plot's Y minimum and range into each channel's own ViewY. BeginInit and EndInit
	// make each view take both values in one update.
	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ChartCommands.ViewEqY,
			(sender, e) => {
				ChromatogramPlot plot = (ChromatogramPlot)sender;
				double minimum = plot.Y.View.Minimum;
				double range = plot.Y.View.Range;
				foreach (ChannelWrapper channel in plot.Channels) {
					View view = channel.ViewY;
					view.BeginInit();
					view.Minimum = minimum;
					view.Range = range;
					view.EndInit();
				}
			}
		)
	);

	// Toggles the single marker. If exactly one marker exists and is visible, it is removed. With
	// Shift held, existing markers that are out of view are scrolled into view instead. Otherwise
	// one marker is placed at the centre of the X window, which replaces any existing pair.
	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ChartCommands.ShowMarker,
			(sender, e) => {
				ChromatogramPlot plot = (ChromatogramPlot)sender;
				// TimeMarker is null when there are zero or two or more markers, so a visible pair
				// never takes this removal path.
				if (plot.TimeMarker != null && plot.X.View.InRange(plot.TimeMarker.Value)) {
					plot.TimeMarker = null;
					return;
				}
				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
					if (plot.ScrollTimeMarkersIntoView()) return;
				}
				plot.TimeMarker	= plot.X.View.Minimum + plot.X.View.Range / 2;
			}
		)
	);
	// The Delete, split and flatten commands take their CanExecute state from the matching Can
	// methods, so menus and keys are disabled when no action applies.
	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ApplicationCommands.Delete,
			(sender, e) => ((ChromatogramPlot)sender).DeletePeak(),
			(sender, e) => e.CanExecute = ((ChromatogramPlot)sender).CanDeletePeak()
		)
	);
	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ChartCommands.SplitPeak,
			(sender, e) => ((ChromatogramPlot)sender).SplitPeak(),
			(sender, e) => e.CanExecute = ((ChromatogramPlot)sender).CanSplitPeak()
		)
	);
	CommandManager.RegisterClassCommandBinding(
		typeof(ChromatogramPlot), new CommandBinding(
			ChartCommands.FlattenMergedPeaks,
			(sender, e) => ((ChromatogramPlot)sender).FlattenMergedPeaks(),
			(sender, e) => e.CanExecute = ((ChromatogramPlot)sender).CanFlattenMergedPeaks()
		)
	);
}

/// <summary>
/// When a handler is attached, a left drag over empty space selects an X range and reports it in
/// data units. This replaces the zoom rectangle, and the cursor shows UpArrow.
/// </summary>
public event Action<double, double> XRangeSelected;
/// <summary>
/// Lets the host veto an edit by action name: "PeakPoint.Move", "Peak.Create", "Channel.StartTime",
/// "Peak.Delete", "Peak.Split" or "MergedPeaks.Flatten".
/// </summary>
public event Func<string, bool> CanEdit;

/// <summary>
/// With no handler, every edit is allowed. With several handlers on the multicast delegate, only
/// the result of the last one counts.
/// </summary>
private bool RaiseCanEdit(string source) {
	Func<string, bool> handler = this.CanEdit;
	return handler == null || handler(source);
}

/// <summary>
/// Raised when a drag of peak points is dropped, once for each peak that owns a dragged point.
/// </summary>
public event Action<Peak> PeakEdited;

public ZOrderedCollection<ChannelWrapper> Channels {
	get { return _channels; }
}
private readonly ZOrderedCollection<ChannelWrapper> _channels = new ZOrderedCollection<ChannelWrapper>();

/// <summary>
/// Channels are grouped by their ViewY, so channels that share one View object are zoomed and moved
/// together once per group.
/// </summary>
protected IEnumerable<IGrouping<View, ChannelWrapper>> ViewsY {
	get { return Channels.GroupBy(channel => channel.ViewY); }
}

public Peak ActivePeak {
	get { return (Peak)GetValue(ActivePeakProperty); }
	set { SetValue(ActivePeakProperty, value); }
}
public static readonly DependencyProperty ActivePeakProperty;
/// <summary>
/// Re-entry guard. Setting Channels.Active below fires the "Active" handler, which sets ActivePeak
/// to null. With the guard on, that nested callback and the following ActivePeak = newPeak return
/// at once, so the new peak survives and only the outer change raises ActivePeakChanged.
/// </summary>
private bool _activePeakChanging;
public delegate void ActivePeakChangedEventHandler(object sender, Peak oldPeak, Peak newPeak);
public event ActivePeakChangedEventHandler ActivePeakChanged;
private void OnActivePeakChanged(Peak oldPeak, Peak newPeak) {
	if (_activePeakChanging) return;
	_activePeakChanging = true;
	try {
		Channel channel = newPeak.FindOwner<Channel>();
		if (channel != null) {
			// Finds the wrapper whose channel owns the new peak. If none is found, no channel is
			// active.
			Channels.Active = Channels.FirstOrDefault(wrapper => ((IChannelWrapper)wrapper).Channel == channel);
			ActivePeak = newPeak;
		}
	} finally {
		_activePeakChanging = false;
	}
	// Raised after the guard is reset and only by the outermost callback. oldPeak is the value
	// from before the whole change.
	if (ActivePeakChanged != null) ActivePeakChanged(this, oldPeak, newPeak);
}

public IEnumerable<INumberAdapter> TimeMarkers {
	get { return (IEnumerable<INumberAdapter>)GetValue(TimeMarkersProperty); }
	set { SetValue(TimeMarkersProperty, value); }
}
public static readonly DependencyProperty TimeMarkersProperty;
/// <summary>
/// A view of TimeMarkers that works only with a single marker. The getter returns a value only when
/// exactly one marker exists and null for zero or for two or more. The setter replaces all markers
/// with one adapter, or with null.
/// </summary>
private double? TimeMarker {
	get {
		if (TimeMarkers != null) {
			INumberAdapter adapter = null;
			foreach (var item in TimeMarkers) {
				if (adapter == null) adapter = item;
				else { adapter = null; break; }
			}
			if (adapter != null) return adapter.Value;
		}
		return null;
	}
	set {
		// The adapter reads and writes the captured setter parameter, so a dragged marker keeps
		// its own value without any extra field.
		TimeMarkers =
			value == null ?
			null :
			NumberAdaptersFactory.Create(() => value.Value, v => value = v);
	}
}

/// <summary>
/// When set, a plain click on empty space (released at the exact press position) places a single
/// marker there.
/// </summary>
public bool IsLivelyTimeMarker { get; set; }

public Orientation PeakLabelsOrientation {
	get { return (Orientation)GetValue(PeakLabelsOrientationProperty); }
	set { SetValue(PeakLabelsOrientationProperty, value); }
}
public static readonly DependencyProperty PeakLabelsOrientationProperty;

public bool IsReadOnly {
	get { return (bool)GetValue(IsReadOnlyProperty); }
	set { SetValue(IsReadOnlyProperty, value); }
}
public static readonly DependencyProperty IsReadOnlyProperty;

/// <summary>
/// Saves the X view under the ViewX property name and each channel's ViewY under the channel name.
/// After them come the active channel's name (empty when there is none) and the active-only flag.
/// The setter reads them back in the same order and replays the last view command. The pan drag
/// uses this to undo a cancelled drag.
/// </summary>
public override byte[] ViewState {
	get {
		PlotViewState viewState = new PlotViewState { Command = LastViewCommand };
		viewState.Add(ViewXProperty.Name, ViewX);
		foreach (ChannelWrapper channel in Channels) {
			viewState.Add(channel.Name, channel.ViewY);
		}
		return viewState.Write(writer => {
			writer.Write(Channels.Active != null ? Channels.Active.Name ?? String.Empty : String.Empty);
			writer.Write(Channels.ActiveOnly);
		});
	}
	set {
		PlotViewState viewState = new PlotViewState();
		viewState.Read(value, reader => {
			string channelName = reader.ReadString();
			// A name that matches no channel leaves no channel active.
			Channels.Active = Channels.FirstOrDefault(channel => channel.Name == channelName);
			Channels.ActiveOnly = reader.ReadBoolean();
		});
		viewState.Update(ViewXProperty.Name, ViewX);
		foreach (ChannelWrapper channel in Channels) {
			viewState.Update(channel.Name, channel.ViewY);
		}
		LastViewCommand = viewState.Command;
		ViewLast();
	}
}

/// <summary>
/// Counts the sample indices covered by the X window and divides by the axis size in pixels. For
/// example, 3000 samples over 1000 px gives 3, which selects min-max drawing; 150 samples gives
/// 0.15, which adds dots at each sample.
/// </summary>
private double GetSamplesPerPoint(Samples samples) {
	int index1 = samples.TimeToIndex(X.View.Minimum, false);
	int index2 = samples.TimeToIndex(X.View.Maximum, false);
	return (index2 - index1) / X.Size;
}

public List<TimeLabel> TimeLabels {
	get { return _timeLabels; }
}
private readonly List<TimeLabel> _timeLabels = new List<TimeLabel>();
/// <summary>
/// The active label comes first, then the others by descending Weight. Hit tests take the first
/// match, so the active label wins. The decimator keeps earlier labels, and the triangle pass walks
/// the list in reverse so the active label is painted on top.
/// </summary>
protected IEnumerable<TimeLabel> OrderedTimeLabels {
	get {
		TimeLabel activeLabel = ActiveTimeLabel;
		if (activeLabel != null) yield return activeLabel;
		foreach (TimeLabel label in TimeLabels.OrderByDescending(label => label.Weight).Where(label => label != activeLabel)) {
			yield return label;
		}
	}
}
public TimeLabel ActiveTimeLabel {
	get { return (TimeLabel)GetValue(ActiveTimeLabelProperty); }
	set { SetValue(ActiveTimeLabelProperty, value); }
}
public static readonly DependencyProperty ActiveTimeLabelProperty;

public bool UseLabelsDecimator {
	get { return (bool)GetValue(UseLabelsDecimatorProperty); }
	set { SetValue(UseLabelsDecimatorProperty, value); }
}
public static readonly DependencyProperty UseLabelsDecimatorProperty;

private double _inactiveChannelsOpacity = 1;
public double InactiveChannelsOpacity {
	get { return _inactiveChannelsOpacity; }
	set {
		// Clamped to 0..1. A change smaller than 1E-15 does not trigger a redraw.
		value = value.ToRange(0, 1);
		if (_inactiveChannelsOpacity.IsEqual(value, 1E-15)) return;
		_inactiveChannelsOpacity = value;
		InvalidateVisual();
	}
}

/// <summary>
/// Joins each pair of neighbouring samples into one pixel-space segment, giving Count - 1 segments.
/// It needs at least two samples, which CalcSamples checks.
/// </summary>
private IList<LineSegment> CalcSamplesStrict(ListSegment<double> samples, View viewY, Func<int, double> indexToTime) {
	List<LineSegment> result = new List<LineSegment>(samples.Count);
	Func<double, double> xValueToPoint = X.ValueToPointDelegate();
	Func<double, double> yValueToPoint = Y.ValueToPointDelegate(viewY);
	int i1 = samples.Index1;
	Point point0 = new Point { X = xValueToPoint(indexToTime(i1)), Y = yValueToPoint(samples.List[i1]) };
	i1++;
	for (int i = i1; i <= samples.Index2; i++) {
		Point point1 = new Point { X = xValueToPoint(indexToTime(i)), Y = yValueToPoint(samples.List[i]) };
		result.Add(new LineSegment { Point1 = point0, Point2 = point1 });
		point0 = point1;
	}
	return result;
}

/// <summary>
/// When several samples fall in one pixel column, it draws one vertical stroke per column from the
/// column's minimum to its maximum instead of joining every sample.
/// </summary>
private IList<LineSegment> CalcSamplesMinMax(ListSegment<double> samples, View viewY, Func<int, double> indexToTime) {
	List<LineSegment> result = new List<LineSegment>(Math.Min(samples.Count, (int)X.Size));
	Func<double, double> xValueToPoint = X.ValueToPointDelegate();
	Func<double, double> yValueToPoint = Y.ValueToPointDelegate(viewY);
	int i1 = samples.Index1;
	// Snaps the first sample's x to a whole pixel, so each stroke sits on an integer column.
	double x0 = Math.Floor(xValueToPoint(indexToTime(i1)) / 1) * 1;
	double x1 = x0 + 1;
	double min = double.PositiveInfinity;
	double max = double.NegativeInfinity;
	for (int i = i1; i <= samples.Index2; i++) {
		double v = samples.List[i];
		if (min > v) min = v;
		if (max < v) max = v;
		// Samples are added to the running min and max until one reaches the next column or the
		// last index is met. The sample that crosses the boundary is still counted here and then
		// starts the next column, so neighbouring strokes overlap and the curve has no gaps. For
		// example, values 3, 7, 5 and then 9 at the next column give a stroke from 3 to 9, and the
		// next column starts at 9.
		if (xValueToPoint(indexToTime(i)) < x1 && i < samples.Index2) continue;
		result.Add(new LineSegment {
			Point1 = new Point {
				X = x0,
				Y = yValueToPoint(min)
			},
			Point2 = new Point {
				X = x0,
				Y = yValueToPoint(max)
			}
		});
		// Each emitted stroke advances exactly one pixel column.
		x0 = x1;
		x1++;
		min = max = v;
	}
	return result;
}

/// <summary>
/// Builds the pixel segments for a channel inside the X window, optionally narrowed to
/// time1..time2. Hit tests and peak filling use that narrowing to work only around the pointer.
/// </summary>
private IList<LineSegment> CalcSamples(ChannelWrapper channel, double time1 = double.NegativeInfinity, double time2 = double.PositiveInfinity) {
	Samples samples = channel.Samples;
	int index1 = samples.TimeToIndex(Math.Max(X.View.Minimum, time1), false);
	int index2 = samples.TimeToIndex(Math.Min(X.View.Maximum, time2), false);
	// Widens the range by one sample on each side, so the curve reaches both window edges instead
	// of stopping at the last sample inside them.
	ListSegment<double> segment = new ListSegment<double>(
		samples.Data,
		index1 - 1,
		index2 + 1
	);
	if (segment.Count <= 1) return new LineSegment[] { };
	// Two or more samples per pixel selects min-max strokes. Fewer selects the exact polyline.
	return
		!(GetSamplesPerPoint(samples) < 2) ?
			CalcSamplesMinMax(segment, channel.ViewY, samples.IndexToTimeDelegate()) :
			CalcSamplesStrict(segment, channel.ViewY, samples.IndexToTimeDelegate());
}

/// <summary>
/// Returns one vertical segment per pixel column between the sample curve and the peak baseline,
/// the straight line from Begin to End. It is used to shade the active peak and to hit-test the
/// area inside a peak.
/// </summary>
private IEnumerable<LineSegment> CalcPeakInside(ChannelWrapper channel, PeakPoints points, double time1 = double.NegativeInfinity, double time2 = double.PositiveInfinity) {
	// The time span is cut to the overlap of the X window, the optional bounds, the peak's
	// begin-to-end span and the recorded samples. If they do not overlap, t1 ends up greater than
	// t2 and nothing is returned.
	double t1 = new[] { X.View.Minimum, time1, Math.Min(points.Begin.Time, points.End.Time), channel.Samples.StartTime }.Max();
	double t2 = new[] { X.View.Maximum, time2, Math.Max(points.Begin.Time, points.End.Time), channel.Samples.IndexToTime(Math.Max(channel.Samples.Data.Count - 1, 0), false) }.Min();
	IList<LineSegment> segment = CalcSamples(channel, t1, t2);
	if (t1 > t2 || segment.Count <= 1) return new LineSegment[] { };
	// Turns the curve's segment end points into a pixel x-to-y table, from which Time2Value reads
	// the curve height at each column.
	LinearChange samples = new LinearChange(
		segment
			.SelectMany(item => new[] { item.Point1, item.Point2 })
			.Distinct()
			.Select(item => new KeyValuePair<double, double>(item.X, item.Y))
	);
	Func<double, double> xValueToPoint = X.ValueToPointDelegate();
	Func<double, double> yValueToPoint = Y.ValueToPointDelegate(channel.ViewY);
	Line line = new Line(
		xValueToPoint(points.Begin.Time), yValueToPoint(points.Begin.Response),
		xValueToPoint(points.End.Time), yValueToPoint(points.End.Response)
	);
	// From here t1 and t2 hold pixel columns clamped to 0..X.Size. For example, a peak from 10 to
	// 20 in a 0..100 window across 1000 px gives columns 100..200, which is 101 segments.
	t1 = Math.Max(0, Math.Floor(xValueToPoint(t1)));
	t2 = Math.Min(X.Size, Math.Floor(xValueToPoint(t2)));
	if (t2 - t1 <= 1) return new LineSegment[] { };
	List<LineSegment> result = new List<LineSegment>((int)(t2 - t1));
	for (double x = t1; x <= t2; x++) {
		result.Add(new LineSegment {
			Point1 = new Point(x, samples.Time2Value(x)),
			Point2 = new Point(x, line.X2Y(x)),
		});
	}
	return result;
}

/// <summary>
/// The active channel is drawn opaque and the others at InactiveChannelsOpacity.
/// </summary>
private void RenderSamples(ChannelWrapper channel) {
	Rect clip = RenderClip();
	int color = RenderColor(channel.Color, Channels.Active == channel ? 1 : InactiveChannelsOpacity);
	IEnumerable<LineSegment> segments = CalcSamples(channel);
	// Below 0.2 samples per pixel, samples are at least five pixels apart, so a 3×3 box marks the
	// start of each segment, that is, every sample except the last.
	bool pixels = GetSamplesPerPoint(channel.Samples) < 0.2;
	foreach (LineSegment segment in segments) {
		RenderLine(segment, color, clip);
		if (pixels) {
			int x = (int)segment.Point1.X;
			int y = (int)segment.Point1.Y;
			if (clip.Contains(x, y)) Bitmap.DrawRectangle(x - 1, y - 1, x + 1, y + 1, color);
		}
	}
}

/// <summary>
/// Draws peak labels as text, with heavier labels placed first so that the decimator, when enabled,
/// drops lighter labels that would overlap them.
/// </summary>
[Localizable(false)]
protected virtual void RenderPeakLabels(DrawingContext context, ChannelWrapper channel) {
	// Brushes are cached by label colour. The Transparent entry holds the channel colour, so a
	// label whose Color is Transparent is drawn in its channel's colour.
	Dictionary<Color, TextRender> colors = new Dictionary<Color, TextRender> {
		{ Colors.Transparent, new TextRender(this, new SolidColorBrush(channel.Color) {
			Opacity = Channels.Active == channel ? 1 : InactiveChannelsOpacity
		})}
	};
	Func<double, double> xValueToPoint = X.ValueToPointDelegate();
	Func<double, double> yValueToPoint = Y.ValueToPointDelegate(channel.ViewY);
	double maxY = ActualHeight;
	bool vertical = PeakLabelsOrientation == Orientation.Vertical;
	// A "\0" in a label breaks it into parts. Vertical labels are one rotated line, so the parts
	// are joined by two spaces; horizontal labels stack the parts on separate lines.
	string separator = vertical ? "  " : Environment.NewLine;
	TextAlignment alignment = vertical ? TextAlignment.Left : TextAlignment.Center;
	Decimator decimator = UseLabelsDecimator ? new Decimator(channel.PeakLabels.Count) : null;
	// Under a -90° rotation a local point (x, y) lands on screen at (y, -x), so the vertical case
	// below computes its coordinates in that rotated frame.
	if (vertical) context.PushTransform(new RotateTransform(-90));
	try {
		foreach (var pair in channel.PeakLabels.OrderByDescending(pair => pair.Value.Weight)) {
			Peak peak = pair.Key;
			ChannelWrapper.PeakLabel peakLabel = pair.Value;
			if (peak.Points == null || peakLabel.Text == null) continue;
			TimeResponse topPoint = peak.Points.Top;
			if (!X.View.InRange(topPoint.Time)) continue;
			TextRender textRender;
			if (!colors.TryGetValue(peakLabel.Color, out textRender)) {
				colors.Add(peakLabel.Color, textRender = new TextRender(this, new SolidColorBrush(peakLabel.Color) {
					Opacity = Channels.Active == channel ? 1 : InactiveChannelsOpacity
				}));
			}
			FormattedText textFormat = textRender.GetFormattedText(peakLabel.Text.Replace("\0", separator), alignment);
			Size size = new Size(textFormat.Width, textFormat.Height);
			// Vertical: screen x is the peak's top pixel minus half the text height, which centres
			// the line on the peak, and screen y is 5 px above the top, clamped to at least the
			// text width so the text stays below the upper edge. Horizontal: the text is centred
			// on the top and placed text height + 5 px above it, clamped to the control's height.
			Point point = vertical ?
				new Point(
					-(yValueToPoint(topPoint.Response) - 5).ToRange(size.Width, maxY),
					xValueToPoint(topPoint.Time) - size.Height / 2 - 1
				) :
				new Point(
					xValueToPoint(topPoint.Time),
					(yValueToPoint(topPoint.Response) - size.Height - 5).ToRange(0, maxY - size.Height)
				);
			if (decimator != null && !decimator.Check(new Rect(point, size))) continue;
			context.DrawText(textFormat, point);
		}
	}
	finally {
		// Pops only when a transform was pushed, so the DrawingContext stack stays balanced even
		// if drawing throws.
		if (vertical) context.Pop();
	}
}

/// <summary>
/// Draws each peak's baseline at half the channel's opacity. The active peak sorts last, so it is
/// drawn on top.
/// </summary>
protected virtual void RenderPeakPoints(ChannelWrapper channel) {
	Func<double, double> xValueToPoint = X.ValueToPointDelegate();
	Func<double, double> yValueToPoint = Y.ValueToPointDelegate(channel.ViewY);
	Rect clip = RenderClip();
	int color = RenderColor(channel.Color, Channels.Active == channel ? .5 : InactiveChannelsOpacity * .5);
	Samples samples = channel.Samples;
	foreach (Peak peak in channel.Peaks.OrderBy(peak => peak == ActivePeak)) {
		PeakPoints points = peak.Points;
		if (points == null) continue;
		LineSegment segment = new LineSegment {
			Point1 = new Point(xValueToPoint(points.Begin.Time), yValueToPoint(points.Begin.Response)),
			Point2 = new Point(xValueToPoint(points.End.Time), yValueToPoint(points.End.Response))
		};
		RenderLine(segment, color, clip);
		// A tick joins each baseline end to the curve. When the curve is within 10 px of that end,
		// a fixed 10 px tick is drawn upward instead, so the end stays visible; for example, an
		// end at y 300 with the curve at y 305 gets a tick to y 290. A NaN response, where no
		// sample value exists, skips the tick.
		double response = samples.GetValueByTime(points.Begin.Time);
		if (!Double.IsNaN(response)) {
			response = yValueToPoint(response);
			RenderLine(
				new LineSegment {
					Point1 = segment.Point1,
					Point2 = new Point(segment.Point1.X, Math.Abs(response - segment.Point1.Y) > 10 ? response : segment.Point1.Y - 10)
				}, color, clip
			);
		}
		response = samples.GetValueByTime(points.End.Time);
		if (!Double.IsNaN(response)) {
			response = yValueToPoint(response);
			RenderLine(
				new LineSegment {
					Point1 = segment.Point2,
					Point2 = new Point(segment.Point2.X, Math.Abs(response - segment.Point2.Y) > 10 ? response : segment.Point2.Y - 10)
				}, color, clip
			);
		}
		// The active peak also gets a line from its top to the curve and circles on its top, begin
		// and end points, which HitPeakPoints lets the user drag.
		if (peak == ActivePeak) {
			Point top = new Point(xValueToPoint(points.Top.Time), yValueToPoint(points.Top.Response));
			response = samples.GetValueByTime(points.Top.Time);
			if (!Double.IsNaN(response)) {
				RenderLine(
					new LineSegment { Point1 = top, Point2 = new Point(top.X, yValueToPoint(response)) },
					color, clip
				);
			}
			int borderColor = RenderColor(channel.Color, 1);
			int fillColor = RenderColor(SystemColors.WindowColor, 1);
			RenderCircle(top, Radius, borderColor, fillColor, clip);
			RenderCircle(segment.Point1, Radius, borderColor, fillColor, clip);
			RenderCircle(segment.Point2, Radius, borderColor, fillColor, clip);
		}
	}
}

/// <summary>
/// Shades the active peak's area at a quarter of the channel's opacity. OnRender passes the channel
/// that owns the peak, or null.
/// </summary>
private void RenderPeakInsides(ChannelWrapper channel) {
	if (channel == null || ActivePeak == null) return;
	if (ActivePeak.Points == null) return;
	Rect clip = RenderClip();
	int color = RenderColor(channel.Color, 1D / 4);
	const double time1 = double.NegativeInfinity;
	const double time2 = double.PositiveInfinity;
	foreach (LineSegment segment in CalcPeakInside(channel, ActivePeak.Points, time1, time2)) {
		RenderLine(segment, color, clip);
	}
}

/// <summary>
/// Called twice. With area set, before the curves, it fills a translucent band between the
/// outermost markers when there are at least two at different x. With area cleared, after the
/// curves, it draws every marker as a line on top.
/// </summary>
private void RenderTimeMarkers(bool area) {
	if (TimeMarkers == null) return;
	Func<double,double> xValueToPoint = X.ValueToPointDelegate();
	Rect clip = RenderClip();
	int color = RenderColor(SystemColors.HighlightColor, 1);
	double[] points = TimeMarkers.Select(item => xValueToPoint(item.Value)).ToArray();
	if (area && points.Length >= 2) {
		double timeMarker1 = points.Min();
		double timeMarker2 = points.Max();
		if (timeMarker1 < timeMarker2) {
			int areaColor = RenderColor(SystemColors.HighlightColor, 1D / 4);
			RenderRectangle(
				new Rect(new Point(timeMarker1, 0), new Point(timeMarker2, clip.Height)),
				areaColor, areaColor, clip
			);
		}
	}
	foreach (double timeMarker in points) {
		RenderLine(
			new LineSegment {
				Point1 = new Point(timeMarker, 0),
				Point2 = new Point(timeMarker, clip.Height)
			}, color, clip
		);
	}
}

/// <summary>
/// Draws time-label triangles in the bitmap, TriangleLeg wide on each side and hanging TriangleLeg
/// - 1 px from y = -1 so the base is flush with the top edge. The active label is drawn last, with
/// a highlight fill and a faint line across the full height.
/// </summary>
[Localizable(false)]
protected virtual void RenderTimeLabels1() {
	Func<double, double> xValueToPoint = X.ValueToPointDelegate();
	int outlineColor = RenderColor(SystemColors.WindowTextColor, 1);
	int activeLineColor = RenderColor(SystemColors.WindowTextColor, 0.25);
	int activeFillColor = RenderColor(SystemColors.HighlightColor, 0.5);
	int fillColor = RenderColor(SystemColors.WindowColor, 1);
	foreach (TimeLabel label in OrderedTimeLabels.Reverse()) {
		if (!X.View.InRange(label.Time)) continue;
		int point = (int)xValueToPoint(label.Time);
		if (label == ActiveTimeLabel) {
			Bitmap.DrawLineBresenham(point, 0, point, (int)Bitmap.Height, activeLineColor);
			Bitmap.FillTriangle(point - TriangleLeg, -1, point + TriangleLeg, -1, point, TriangleLeg - 1, activeFillColor);
		}
		else {
			Bitmap.FillTriangle(point - TriangleLeg, -1, point + TriangleLeg, -1, point, TriangleLeg - 1, fillColor);
		}
		Bitmap.DrawTriangle(point - TriangleLeg, -1, point + TriangleLeg, -1, point, TriangleLeg - 1, outlineColor);
	}
}

/// <summary>
/// Draws the time-label text below the triangles. Vertical text is rotated and offset by 10 px, and
/// horizontal text starts at y = 8, just under the apex of a TriangleLeg-deep triangle.
/// </summary>
[Localizable(false)]
protected virtual void RenderTimeLabels2(DrawingContext context) {
	Func<double, double> xValueToPoint = X.ValueToPointDelegate();
	bool vertical = PeakLabelsOrientation == Orientation.Vertical;
	TextRender textRender = new TextRender(this, SystemColors.WindowTextBrush);
	string separator = vertical ? "  " : "\n";
	TextAlignment alignment = vertical ? TextAlignment.Right : TextAlignment.Center;
	Decimator decimator = UseLabelsDecimator ? new Decimator(TimeLabels.Count) : null;
	if (vertical) context.PushTransform(new RotateTransform(-90));
	try {
		foreach (TimeLabel timeLabel in OrderedTimeLabels) {
			if (timeLabel.Text == null || !X.View.InRange(timeLabel.Time)) continue;
			FormattedText textFormat = textRender.GetFormattedText(timeLabel.Text.Replace("\0", separator), alignment);
			Size size = new Size(textFormat.Width, textFormat.Height);
			Point point = vertical ?
				new Point(-10, xValueToPoint(timeLabel.Time) - size.Height / 2) :
				new Point(xValueToPoint(timeLabel.Time), 8);
			if (decimator != null && !decimator.Check(new Rect(point, size))) continue;
			context.DrawText(textFormat, point);
		}
	}
	finally {
		if (vertical) context.Pop();
	}
}

/// <summary>
/// Bitmap pass first: marker band, active peak fill, label triangles, then curves and baselines per
/// channel in Ordered order, and finally marker lines. Then the base render runs and text is drawn
/// over everything.
/// </summary>
protected override void OnRender(DrawingContext context) {
	// A zero-sized bitmap, before the control has been measured, skips all drawing.
	if (Bitmap.PixelWidth <= 0 || Bitmap.PixelHeight <= 0) return;

	using (Bitmap.GetBitmapContext()) {
		Bitmap.Clear();
		RenderTimeMarkers(true);
		// Only the first channel in draw order that contains the active peak gets the fill.
		RenderPeakInsides(Channels.Ordered.FirstOrDefault(
			channel => channel.Peaks.Any(peak => peak == ActivePeak))
		);
		RenderTimeLabels1();
		foreach (ChannelWrapper channel in Channels.Ordered) {
			RenderSamples(channel);
			RenderPeakPoints(channel);
		}
		RenderTimeMarkers(false);
	}

	base.OnRender(context);

	RenderTimeLabels2(context);
	foreach (ChannelWrapper channel in Channels.Ordered) {
		RenderPeakLabels(context, channel);
	}

	// Foreground follows the active channel's brush and falls back to black when no channel is
	// active.
	Foreground = Channels.Active != null ? Channels.Active.Brush : Brushes.Black;
}

/// <summary>
/// Tests channels from the topmost drawn to the bottom and returns the first whose curve passes
/// within Tolerance pixels. Only the samples within Tolerance pixels of the pointer's x are built.
/// </summary>
private ChannelWrapper HitSamples(Point point) {
	return
		Channels.Ordered.Reverse()
			.Select(
				channel => new {
					channel,
					lines = CalcSamples(
						channel,
						X.PointToValue(point.X - Tolerance),
						X.PointToValue(point.X + Tolerance)
					)
				}
			)
			.Where(
				item => item.lines.Any(
					line => line.IntersectsWith(point, Tolerance)
				)
			)
			.Select(item => item.channel)
			.FirstOrDefault();
}

/// <summary>
/// Collects every line of a peak that passes within Tolerance of the pointer: its baseline and the
/// fill columns near the pointer. It then picks the peak whose shortest hit line is shortest, so
/// the narrowest peak under the pointer wins. For example, fill columns of 40 px and 12 px select
/// the 12 px peak.
/// </summary>
private Peak HitPeak(Point point, ChannelWrapper channel) {
	Func<double, double> xValueToPoint = X.ValueToPointDelegate();
	Func<double, double> yValueToPoint = Y.ValueToPointDelegate(channel.ViewY);
	Func<double, double> xPointToValue = X.PointToValueDelegate();
	// The active peak is listed first. Grouping and ordering keep that order on ties, so the
	// active peak wins when lengths are equal.
	var peaks = (
		from peak in channel.Peaks.Where(peak => peak.Points != null).OrderBy(peak => peak != ActivePeak)
		let points = peak.Points
		select new {
			peak,
			points,
		}
	).SelectMany(
		a => new[] { new LineSegment {
			Point1 = new Point(xValueToPoint(a.points.Begin.Time), yValueToPoint(a.points.Begin.Response)),
			Point2 = new Point(xValueToPoint(a.points.End.Time), yValueToPoint(a.points.End.Response))
		} }.Concat(
			CalcPeakInside(channel, a.points,
				xPointToValue(point.X - Tolerance), xPointToValue(point.X + Tolerance)
			)
		),
		(a, line) => new { a, line }
	).Where(
		a => a.line.IntersectsWith(point, Tolerance)
	);
	return (
		from p in (
			from peak in peaks
			group peak.line by peak.a.peak into g
			select new {
				peak = g.Key,
				line = g.Min(line => line.Length)
			}
		)
		orderby p.line
		select p.peak
	).FirstOrDefault();
}

/// <summary>
/// Yields the active peak's point under the pointer, found among the points GetPeakPoints(true)
/// returns, and nothing in read-only mode or without an active peak. Unless that point is the top,
/// it also yields every point of other peaks in the active channel at the same spot, so a boundary
/// shared by adjacent peaks moves as one.
/// </summary>
private IEnumerable<TimeResponse> HitPeakPoints(Point point) {
	if (IsReadOnly || Channels.Active == null || ActivePeak == null) yield break;
	Func<TimeResponse, bool> isHit = timeResponse => (
		new Point(X.ValueToPoint(timeResponse.Time), Y.ValueToPoint(timeResponse.Response)) - point
	).Length < Tolerance;
	TimeResponse activePoint = ActivePeak.GetPeakPoints(true).FirstOrDefault(isHit);
	if (activePoint == null) yield break;
	yield return activePoint;
	if (activePoint == ActivePeak.Points.Top) yield break;
	foreach (Peak peak in Channels.Active.Peaks) {
		if (peak == ActivePeak) continue;
		foreach (TimeResponse peakPoint in peak.GetPeakPoints(false)) {
			if (isHit(peakPoint)) yield return peakPoint;
		}
	}
}

/// <summary>
/// Markers are sorted by value. Without Shift and with more than two markers, only the outermost
/// two can be grabbed; Shift makes every marker hittable. Each marker is tested as a full-height
/// vertical line.
/// </summary>
private INumberAdapter HitTimeMarker(Point point) {
	if (TimeMarkers == null) return null;
	INumberAdapter[] markers = TimeMarkers.OrderBy(marker => marker.Value).ToArray();
	if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift) && markers.Length > 2) {
		markers = new[] { markers[0], markers[markers.Length - 1] };
	}
	return
		(
			from a in (
				from marker in markers
				select new {
					marker,
					x = X.ValueToPoint(marker.Value)
				}
			)
			where new LineSegment {
				Point1 = new Point(a.x, 0),
				Point2 = new Point(a.x, ActualHeight)
			}.IntersectsWith(point, Tolerance)
			select a.marker
		).FirstOrDefault();
}

/// <summary>
/// The tolerance shrinks with depth, following the triangle's shape. At y 0 the hit zone is 8 px
/// each side, and at y 6 only 2 px.
/// </summary>
private TimeLabel HitTimeLabel(Point point) {
	if (point.Y > TriangleLeg) return null;
	Func<double, double> xValueToPoint = X.ValueToPointDelegate();
	double tolerance = TriangleLeg - point.Y;
	return
		OrderedTimeLabels
			.FirstOrDefault(label => Math.Abs(xValueToPoint(label.Time) - point.X) < tolerance);
}

/// <summary>
/// Snaps a point in place while it is edited. It first tries the nearest other peak point of the
/// active channel within 10 px. If there is none, it tries the nearest sample within 10 px.
/// Otherwise the point stays where it is. Y pixels come from the Y axis's own view, not a channel's
/// ViewY.
/// </summary>
private void StickPeakPoint(TimeResponse point, TimeResponse[] ignorePoints = null) {
	if (Channels.Active == null) return;
	Func<double, double> xValueToPoint = X.ValueToPointDelegate();
	Func<double, double> yValueToPoint = Y.ValueToPointDelegate();
	Point testPoint = new Point(xValueToPoint(point.Time), yValueToPoint(point.Response));
	TimeResponse nearest;
	{
		TimeResponse[] temp = new[] { point };
		// The point itself is always ignored, so it cannot snap onto itself. When ignorePoints
		// lacks it, it is prepended.
		ignorePoints = ignorePoints == null ? temp : ignorePoints.Contains(point) ? ignorePoints : temp.Concat(ignorePoints).ToArray();
		nearest = (
			from a in (
				from peak in Channels.Active.Peaks.SelectMany(peak => peak.GetPeakPoints(true))
				where ignorePoints.All(ignorePoint => peak != ignorePoint)
				select new {
					peak,
					tuple = new {
						peak,
						length = (new Point(xValueToPoint(peak.Time), yValueToPoint(peak.Response)) - testPoint).Length
					},
				}
			)
			where a.tuple.length < 10
			orderby a.tuple.length
			select a.tuple.peak
		).FirstOrDefault();
	}
	if (nearest != null) {
		point.Time = nearest.Time;
		point.Response = nearest.Response;
		return;
	}
	Samples samples = Channels.Active.Samples;
	ListSegment<double> segment = new ListSegment<double>(
		samples.Data,
		samples.TimeToIndex(X.PointToValue(testPoint.X - 10), false) - 1,
		samples.TimeToIndex(X.PointToValue(testPoint.X + 10), false) + 1
	);
	if (segment.Count < 1) return;
	int index = -1;
	double minLength = double.PositiveInfinity;
	for (int i = segment.Index1; i <= segment.Index2; i++) {
		double value = (new Point(xValueToPoint(samples.IndexToTime(i)), yValueToPoint(samples.Data[i])) - testPoint).Length;
		// A sample is skipped when it is farther than the best so far or more than 10 px away. On
		// equal distance, the later sample replaces the earlier one.
		if (minLength < value || value > 10) continue;
		minLength = value;
		index = i;
	}
	if (index < 0) return;
	point.Time = samples.IndexToTime(index);
	point.Response = samples.Data[index];
}

public bool IsEnabledToolTip { get; set; }

private void SetToolTip(string text) {
	if (!IsEnabledToolTip) return;
	ToolTipEx toolTip = this.ToolTip as ToolTipEx;
	if (toolTip != null) toolTip.Show(text);
}

/// <summary>
/// Picks the cursor in the order the mouse-down handler acts: Cross for Ctrl over an editable
/// integrable channel (create a peak) or over a peak point, Hand for a time label, ScrollWE for a
/// marker, ScrollAll plus a name tooltip for a curve, Hand for a peak, and UpArrow when range
/// selection is wired.
/// </summary>
protected override void OnQueryCursor(QueryCursorEventArgs e) {
	base.OnQueryCursor(e);
	if (e.Handled) return;
	Point point = e.GetPosition(this);
	if (!IsReadOnly && Channels.Active != null && Channels.Active.IsIntegrable) {
		if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) {
			e.Handled = true;
			e.Cursor = Cursors.Cross;
			return;
		}
	}
	if (HitPeakPoints(point).Any()) {
		e.Handled = true;
		e.Cursor = Cursors.Cross;
		return;
	}
	if (HitTimeLabel(point) != null) {
		e.Handled = true;
		e.Cursor = Cursors.Hand;
		return;
	}
	if (HitTimeMarker(point) != null) {
		e.Handled = true;
		e.Cursor = Cursors.ScrollWE;
		return;
	}
	ChannelWrapper hitSamples = HitSamples(point);
	if (hitSamples != null) {
		e.Handled = true;
		e.Cursor = Cursors.ScrollAll;
		SetToolTip(hitSamples.Name);
		return;
	}
	SetToolTip(null);
	if (Channels.Ordered.Reverse().Any(channel => HitPeak(point, channel) != null)) {
		e.Handled = true;
		e.Cursor = Cursors.Hand;
		return;
	}
	if (XRangeSelected != null) {
		e.Handled = true;
		e.Cursor = Cursors.UpArrow;
	}
}

/// <summary>
/// Chooses which content the fit commands consider. It defaults to all content. A source whose flag
/// is cleared is still used when the flagged sources give no range.
/// </summary>
public ViewAllFlags ViewAllFlags {
	get { return _viewAllFlags; }
	set { _viewAllFlags = value; }
}
private ViewAllFlags _viewAllFlags = ViewAllFlags.All;

/// <summary>
/// Fits the X window to the peak's points with half their span as margin on each side, and fits the
/// owning channel's Y view with a quarter of the span as margin. For example, points at times
/// 10..14 give an X window of 8..16. A span of zero is first widened to 100.
/// </summary>
public void ViewAllPeak(Peak peak = null) {
	if (peak == null) peak = ActivePeak;
	if (peak == null) return;
	TimeResponse[] points = peak.GetPeakPoints(true);
	if (points.Length < 1) return;
	ChannelWrapper channel = Channels.FirstOrDefault(c => c.Peaks.Contains(peak));
	if (channel == null) return;
	double i1 = points.Min(point => point.Time);
	double i2 = points.Max(point => point.Time);
	if (i2.IsEqual(i1, 1E-15)) i2 = i1 + 100;
	double delta = (i2 - i1) / 2;
	View viewX = X.View;
	viewX.BeginInit();
	viewX.Minimum = i1 - delta;
	viewX.Maximum = i2 + delta;
	viewX.EndInit();
	double v1 = points.Min(point => point.Response);
	double v2 = points.Max(point => point.Response);
	if (v2.IsEqual(v1, 1E-15)) v2 = v1 + 100;
	double deltaV = (v2 - v1) / 4;
	View viewY = channel.ViewY;
	viewY.BeginInit();
	viewY.Minimum = v1 - deltaV;
	viewY.Maximum = v2 + deltaV;
	viewY.EndInit();
}

/// <summary>
/// Widens the range from permanent peaks, other peaks, samples and time labels in that order. A
/// later source is consulted when its flag is set or when no positive range has been found yet. For
/// example, with only PermanentPeaks set and no permanent peaks, the other peaks are used.
/// </summary>
public override void ViewAllX() {
	double v1 = double.PositiveInfinity;
	double v2 = double.NegativeInfinity;
	if (ViewAllFlags.HasFlag(ViewAllFlags.PermanentPeaks)) {
		foreach (ChannelWrapper channel in Channels.Ordered) {
			double[] times = channel.Peaks
				.Where(peak => peak.IsPermanent)
				.SelectMany(peak => peak.GetPeakPoints(true)).Select(point => point.Time).ToArray();
			if (times.Length == 0) continue;
			v1 = Math.Min(v1, times.Min());
			v2 = Math.Max(v2, times.Max());
		}
	}
	if (ViewAllFlags.HasFlag(ViewAllFlags.AllPeaks) || v1 >= v2) {
		foreach (ChannelWrapper channel in Channels.Ordered) {
			double[] times = channel.Peaks
				.Where(peak => !peak.IsPermanent)
				.SelectMany(peak => peak.GetPeakPoints(true)).Select(point => point.Time).ToArray();
			if (times.Length == 0) continue;
			v1 = Math.Min(v1, times.Min());
			v2 = Math.Max(v2, times.Max());
		}
	}
	if (ViewAllFlags.HasFlag(ViewAllFlags.Samples) || v1 >= v2) {
		foreach (ChannelWrapper channel in Channels.Ordered) {
			Samples samples = channel.Samples;
			v1 = Math.Min(v1, samples.StartTime);
			v2 = Math.Max(v2, samples.EndTime);
		}
	}
	if (ViewAllFlags.HasFlag(ViewAllFlags.TimeLabels) || v1 >= v2) {
		if (TimeLabels.Count > 0) {
			v1 = Math.Min(v1, TimeLabels.Min(label => label.Time));
			v2 = Math.Max(v2, TimeLabels.Max(label => label.Time));
		}
	}
	// A single-point range becomes v1..v1 + 100. When nothing was found, v1 is still +∞ and the
	// range falls back to 0..100.
	if (v1.IsEqual(v2, 1E-15)) {
		v2 += 100;
	}
	if (v1 > v2) {
		v1 = 0;
		v2 = v1 + 100;
	}
	View view = X.View;
	view.BeginInit();
	view.Minimum = v1 - 0;
	view.Maximum = v2 + 0;
	view.EndInit();
	base.ViewAllX();
}

/// <summary>
/// Uses the same cascade as ViewAllX but over responses: peak points whose time is in viewX, then
/// samples inside viewX. It returns a new View and does not change any existing one.
/// </summary>
private static View CalcViewY(IEnumerable<ChannelWrapper> channels, View viewX, ViewAllFlags flags) {
	channels = channels.ToArray();
	double v1 = double.PositiveInfinity;
	double v2 = double.NegativeInfinity;
	if (flags.HasFlag(ViewAllFlags.PermanentPeaks)) {
		foreach (ChannelWrapper channel in channels) {
			double[] values = channel.Peaks
				.Where(peak => peak.IsPermanent)
				.SelectMany(peak => peak.GetPeakPoints(true)).Where(point => viewX.InRange(point.Time)).Select(point => point.Response).ToArray();
			if (values.Length == 0) continue;
			v1 = Math.Min(v1, values.Min());
			v2 = Math.Max(v2, values.Max());
		}
	}
	if (flags.HasFlag(ViewAllFlags.AllPeaks) || v1 >= v2) {
		foreach (ChannelWrapper channel in channels) {
			double[] values = channel.Peaks
				.Where(peak => !peak.IsPermanent)
				.SelectMany(peak => peak.GetPeakPoints(true)).Where(point => viewX.InRange(point.Time)).Select(point => point.Response).ToArray();
			if (values.Length == 0) continue;
			v1 = Math.Min(v1, values.Min());
			v2 = Math.Max(v2, values.Max());
		}
	}
	if (flags.HasFlag(ViewAllFlags.Samples) || v1 >= v2) {
		foreach (ChannelWrapper channel in channels) {
			Samples samples = channel.Samples;
			ListSegment<double> segment = new ListSegment<double>(
				samples.Data,
				samples.TimeToIndex(viewX.Minimum),
				samples.TimeToIndex(viewX.Maximum)
			);
			if (segment.Count <= 0) continue;
			v1 = Math.Min(v1, segment.Min());
			v2 = Math.Max(v2, segment.Max());
		}
	}
	// A flat range is widened by 50 on each side. When nothing was found, the range is 0..100.
	if (v1.IsEqual(v2, 1E-15)) {
		v1 -= 50;
		v2 += 50;
	}
	if (v1 > v2) {
		v1 = 0;
		v2 = v1 + 100;
	}
	return new View {
		Minimum = v1,
		Maximum = v2,
	};
}

public override void ViewAllY() {
	foreach (IGrouping<View, ChannelWrapper> group in ViewsY) {
		View viewY = CalcViewY(group, X.View, this.ViewAllFlags);
		group.Key.BeginInit();
		group.Key.Minimum = viewY.Minimum - 0;
		group.Key.Maximum = viewY.Maximum + 0;
		group.Key.EndInit();
	}
	base.ViewAllY();
}

/// <summary>
/// With N groups, each group's range is multiplied by N and its minimum lowered so that group i's
/// data fills the band from (N-1-i)/N to (N-i)/N of the view range. For N = 3, group 0 takes the
/// top third. The command is recorded so that ViewLast and ViewState replay it.
/// </summary>
public void ViewAllStacked() {
	var viewsY = ViewsY.ToArray();
	for (int index = 0; index < viewsY.Length; index++) {
		var group = viewsY[index];
		View viewY = CalcViewY(group, X.View, this.ViewAllFlags);
		group.Key.BeginInit();
		group.Key.Minimum = viewY.Minimum - viewY.Range * (viewsY.Length - 1 - index);
		group.Key.Range = viewY.Range * viewsY.Length;
		group.Key.EndInit();
	}
	LastViewCommand = ChartCommands.ViewAllStacked;
}

/// <summary>
/// Changes the range while keeping the value minimum at the same relative position. For example,
/// with minimum 0, range 100, anchor 20 and a new range of 50, the factor is 0.2 and the minimum
/// becomes 10, so 20 still sits at 20%. An anchor at or below the current minimum leaves the
/// minimum unchanged.
/// </summary>
protected static void ZoomY(View view, double minimum, double newRange) {
	double oldRange = view.Range;
	double factor = (minimum - view.Minimum) / oldRange;
	view.BeginInit();
	view.Range = newRange;
	if (factor > 0) view.Minimum += (oldRange - newRange) * factor;
	view.EndInit();
}

/// <summary>
/// Handles the first match in this order: drag peak points, Ctrl-drag to create a peak, select a
/// time label, drag a marker, pan or shift a curve, select a peak. Whatever is left starts range
/// selection or zoom.
/// </summary>
protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
	base.OnMouseLeftButtonDown(e);
	if (e.Handled) return;

	Point point = e.GetPosition(this);
	// Zoom-rectangle result. It applies to X and to every shared Y view.
	Action<Rect> handler1 = rect => {
		X.OnMouseRect(rect.Left, rect.Right);
		foreach (IGrouping<View, ChannelWrapper> group in ViewsY) {
			Y.OnMouseRect(rect.Top, rect.Bottom, group.Key);
		}
	};
	// Long press clears the markers and starts a selection. A rectangle under 1 px wide places one
	// marker; a wider one places two markers at its edges, each backed by its own captured local.
	Action<Point> handler2 = p => {
		TimeMarkers = null;
		SelRectHandler.Start(this, false, rect => {
			if (rect.Width < 1) {
				TimeMarker = X.PointToValue(rect.Left);
				return;
			}
			double x1 = X.PointToValue(rect.Left);
			double x2 = X.PointToValue(rect.Right);
			TimeMarkers = Array.AsReadOnly(new[] {
				new NumberAdapter(() => x1, v => x1 = v),
				new NumberAdapter(() => x2, v => x2 = v)
			});
		});
	};

	// Ctrl keeps only the first point hit, so one of several coincident points can be pulled off a
	// shared boundary. Without Ctrl, all coincident points move together.
	TimeResponse[] peakPoints = HitPeakPoints(point).Take(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ? 1 : Int32.MaxValue).ToArray();
	if (peakPoints.Length > 0 && Channels.Active != null && ActivePeak != null && RaiseCanEdit("PeakPoint.Move")) {
		e.Handled = true;
		// Snapshot of the edited flags and clones of the points, used to restore everything on
		// cancel or when the drop lands where the drag started.
		var backup = new { Channel = Channels.Active, Channels.Active.IsPeakPointsEdited,
			Peaks = (
				from p in peakPoints.Select(p => p.FindOwner<Peak>()).Where(p => p != null).Distinct()
				select new { Peak = p, IsPointsEdited = p.IsPointsEdited }
			).ToArray(),
			PeakPoints = peakPoints.Select(p => p.Clone()).ToArray()
		};
		DragDropHandler.Start(this, (drag, action) => {
			if (action == DragAction.Continue) {
				// Only the first point follows the pointer and snaps. The others copy it, and all
				// dragged points are ignored while snapping so they cannot snap onto each other.
				peakPoints[0].Time = X.PointToValue(drag.X);
				peakPoints[0].Response = Y.PointToValue(drag.Y);
				StickPeakPoint(peakPoints[0], peakPoints);
				foreach (TimeResponse peakPoint in peakPoints.Skip(1)) {
					peakPoint.Time = peakPoints[0].Time;
					peakPoint.Response = peakPoints[0].Response;
				}
				{
					foreach (var backupPeak in backup.Peaks) {
						backupPeak.Peak.IsPointsEdited = true;
					}
					backup.Channel.IsPeakPointsEdited = true;
				}
			}
			else if (action == DragAction.Cancel || (peakPoints[0].Time.IsEqual(backup.PeakPoints[0].Time, 1E-15) && peakPoints[0].Response.IsEqual(backup.PeakPoints[0].Response, 1E-15))) {
				// On cancel, or on a drop at the original position, both positions and edited
				// flags are restored, so a click without movement leaves the peak unmarked.
				for (int index = 0; index < peakPoints.Length; index++) {
					peakPoints[index].Time = backup.PeakPoints[index].Time;
					peakPoints[index].Response = backup.PeakPoints[index].Response;
				}
				foreach (var backupPeak in backup.Peaks) {
					backupPeak.Peak.IsPointsEdited = backupPeak.IsPointsEdited;
				}
				backup.Channel.IsPeakPointsEdited = backup.IsPeakPointsEdited;
			}
			// FixPeakPoints runs on every drag step for each affected peak, and PeakEdited is
			// raised on every drop, including a drop back on the start.
			foreach (var backupPeak in backup.Peaks) {
				backupPeak.Peak.FixPeakPoints();
			}

			InvalidateVisual();
			if (action == DragAction.Drop) {
				Action<Peak> handler = PeakEdited;
				if (handler != null) {
					foreach (var backupPeak in backup.Peaks) {
						handler(backupPeak.Peak);
					}
				}
			}
		}); return;
	}
	if (!IsReadOnly && Channels.Active != null && Channels.Active.IsIntegrable) {
		if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && RaiseCanEdit("Peak.Create")) {
			e.Handled = true;
			Func<double, double> xPointToValue = X.PointToValueDelegate();
			Func<double, double> yPointToValue = Y.PointToValueDelegate();
			// The starting point is snapped. Begin and Top are copies, while End is this same
			// object, which the drag then moves.
			TimeResponse peakPoint = new TimeResponse {
				Time = xPointToValue(point.X),
				Response = yPointToValue(point.Y)
			};
			StickPeakPoint(peakPoint);
			PeakPoints points = new PeakPoints {
				Begin = peakPoint.Clone(),
				Top = peakPoint.Clone(),
				End = peakPoint,
			};
			var backup = new {
				Channel = Channels.Active, Channels.Active.IsPeakPointsEdited,
				Peak = new Peak { Points = points, IsPointsEdited = true },
			};
			// SyncChange is set for the Add and then put back to its earlier value, even if Add
			// throws.
			bool syncChange = backup.Channel.Peaks.SyncChange;
			try {
				backup.Channel.Peaks.SyncChange = true;
				backup.Channel.Peaks.Add(backup.Peak);
			}
			finally {
				backup.Channel.Peaks.SyncChange = syncChange;
			}
			ActivePeak = backup.Peak;
			DragDropHandler.Start(this, (drag, action) => {
				if (action == DragAction.Continue) {
					peakPoint.Time = xPointToValue(drag.X);
					peakPoint.Response = yPointToValue(drag.Y);
					StickPeakPoint(peakPoint);

					// Each step recomputes the new peak's points against the channel and sets the
					// retention time to the top's time.
					backup.Peak.FixPeakPoints(backup.Channel);
					backup.Peak.Retention.Time.Value = points.Top.Time;
					backup.Channel.IsPeakPointsEdited = true;
				}
				else if (action == DragAction.Cancel || points.Begin.Time.IsEqual(points.End.Time, 1E-15)) {
					ActivePeak = null;
					backup.Channel.Peaks.Remove(backup.Peak);
					backup.Channel.IsPeakPointsEdited = backup.IsPeakPointsEdited;
				}
				InvalidateVisual();
			}); return;
		}
	}
	TimeLabel label = HitTimeLabel(point);
	if (label != null) {
		e.Handled = true;
		ActiveTimeLabel = label;
		return;
	}
	{
		INumberAdapter marker = HitTimeMarker(point);
		if (marker != null) {
			e.Handled = true;
			double oldValue = marker.Value;
			DragDropHandler.Start(this, (drag, action) => {
				// Cancel restores the marker's value from before the drag.
				marker.Value = action != DragAction.Cancel ? X.PointToValue(drag.X) : oldValue;
				InvalidateVisual();
			}); return;
		}
	}
	{
		ChannelWrapper channel = HitSamples(point);
		if (channel != null) {
			e.Handled = true;
			// A curve hit activates that channel first.
			Channels.Active = channel;
			if (!IsReadOnly && Keyboard.IsKeyDown(Key.Space)) {
				// Space plus Shift drags the channel's StartTime by the time difference between
				// press and pointer. Cancel restores it.
				if ((Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && RaiseCanEdit("Channel.StartTime")) {
					double startTime = channel.StartTime;
					DragDropHandler.Start(this, (drag, action) => {
						if (action != DragAction.Cancel) {
							channel.StartTime = startTime - X.PointToValue(point.X) + X.PointToValue(drag.X);
						}
						else {
							channel.StartTime = startTime;
						}
						InvalidateVisual();
					}); return;
				}
			}
			{
				// Plain drag pans X and the plot's own Y view. The full ViewState is saved first
				// so that cancel restores all views and the active channel.
				Point startMinimum = new Point(X.View.Minimum, Y.View.Minimum);
				byte[] viewState = ViewState;
				DragDropHandler.Start(this, (drag, action) => {
					if (action != DragAction.Cancel) {
						X.View.Minimum = startMinimum.X + X.PointToValue(point.X) - X.PointToValue(drag.X);
						Y.View.Minimum = startMinimum.Y + Y.PointToValue(point.Y) - Y.PointToValue(drag.Y);
					}
					else {
						ViewState = viewState;
					}
				}); return;
			}
		}
	}
	// The topmost channel with a peak under the pointer becomes active, together with that peak.
	// The press then goes on to start the selection below.
	foreach (ChannelWrapper channel in Channels.Ordered.Reverse()) {
		Peak peak = HitPeak(point, channel);
		if (peak == null) continue;
		Channels.Active = channel;
		ActivePeak = peak;
		break;
	}
	if (e.Handled) return;
	e.Handled = true;
	// With an XRangeSelected handler, the drag reports an X range. Otherwise the zoom rectangle,
	// the long-press marker selection and, if enabled, the click marker are all started on the
	// same press.
	var handler = XRangeSelected;
	if (handler != null) {
		SelRectHandler.Start(this, false, rect => {
			handler(X.PointToValue(rect.Left), X.PointToValue(rect.Right));
		});
	} else {
		SelRectHandler.Start(this, true, handler1);
		LongPressHandler.Start(this, handler2);
		if (IsLivelyTimeMarker) DragDropHandler.Start(this, (drag, action) => {
			// A drop at exactly the press position counts as a click and places one marker.
			if (action == DragAction.Drop && point == drag) TimeMarker = X.PointToValue(drag.X);
		});
	}
}

/// <summary>
/// Shift zooms X and every shared Y view around the pointer. Ctrl changes only the active channel's
/// Y range. A plain wheel changes every shared Y range. Scrolling back (Delta &lt; 0) doubles the
/// range, scrolling forward halves it, and only the range is assigned.
/// </summary>
protected override void OnMouseWheel(MouseWheelEventArgs e) {
	base.OnMouseWheel(e);
	if (e.Handled) return;
	e.Handled = true;
	if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
		Point point = e.GetPosition(this);
		X.OnMouseWheel(point.X, e.Delta);
		foreach (IGrouping<View, ChannelWrapper> group in ViewsY) {
			Y.OnMouseWheel(point.Y, e.Delta, group.Key);
		}
	}
	else if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && Channels.Active != null) {
		Channels.Active.ViewY.Range *= e.Delta < 0 ? 2 : 0.5;
	}
	else {
		foreach (IGrouping<View, ChannelWrapper> group in ViewsY) {
			group.Key.Range *= e.Delta < 0 ? 2 : 0.5;
		}
	}
}

private bool CanDeletePeak() {
	return !IsReadOnly && ActivePeak != null;
}

/// <summary>
/// ActivePeak is cleared first. A permanent peak keeps its entry but loses its points, while any
/// other peak is removed from each channel that holds it.
/// </summary>
private void DeletePeak() {
	if (!CanDeletePeak() || !RaiseCanEdit("Peak.Delete")) return;
	Peak peak = ActivePeak;
	ActivePeak = null;
	foreach (ChannelWrapper wrapper in Channels) {
		if (wrapper.Peaks.Contains(peak)) {
			if (peak.IsPermanent) {
				peak.Points = null;
				peak.IsPointsEdited = true;
			} else {
				wrapper.Peaks.Remove(peak);
			}
			wrapper.IsPeakPointsEdited = true;
		}
	}
}

/// <summary>
/// True only when there is a single marker strictly inside the begin-to-end span of some peak in
/// the active channel.
/// </summary>
public bool CanSplitPeak() {
	if (IsReadOnly || TimeMarker == null || Channels.Active == null) return false;
	return Channels.Active.Peaks
		.Select(peak => peak.Points).Where(points => points != null)
		.Any(points => TimeMarker > points.Begin.Time && TimeMarker < points.End.Time);
}

/// <summary>
/// Splits at the single marker. The cut point lies on the baseline at the marker time, found by
/// linear interpolation between Begin and End.
/// </summary>
public void SplitPeak() {
	if (IsReadOnly || TimeMarker == null || Channels.Active == null || !RaiseCanEdit("Peak.Split")) return;
	TimeResponse point = new TimeResponse { Time = (double)TimeMarker };
	Peaks peaks = Channels.Active.Peaks;
	for (int index = 0; index < peaks.Count; index++) {
		PeakPoints points = peaks[index].Points;
		if (points == null) continue;
		if (point.Time <= points.Begin.Time || point.Time >= points.End.Time) continue;
		point.Response = Welnovel.Chromatogram.Model.Helpers.Line.X2Y(
			points.Begin.Time, points.Begin.Response,
			points.End.Time, points.End.Response,
			point.Time
		);
		Peak peak = new Peak { Points = new PeakPoints() };
		// A cut before the top gives the new peak the left part, inserted before, and moves the
		// original's begin to the cut. index++ keeps index on the original, so peaks[index] below
		// is the original in both branches. For example, a peak 10..20 with its top at 12 and the
		// marker at 15 becomes 10..15 plus a new 15..20.
		if (point.Time < points.Top.Time) {
			peak.Points.Begin = points.Begin.Clone();
			peak.Points.End = point;
			points.Begin.Time = point.Time;
			points.Begin.Response = point.Response;
			peaks.Insert(index, peak);
			index++;
		}
		else {
			peak.Points.Begin = point;
			peak.Points.End = points.End.Clone();
			points.End.Time = point.Time;
			points.End.Response = point.Response;
			peaks.Insert(index + 1, peak);
		}
		// The new peak's top starts at the midpoint of its baseline. FixPeakPoints against the
		// active channel then adjusts it, and the retention time is taken from the result.
		peak.Points.Top.Time = (peak.Points.Begin.Time + peak.Points.End.Time) / 2;
		peak.Points.Top.Response = (peak.Points.Begin.Response + peak.Points.End.Response) / 2;
		ActivePeak = peak;
		ActivePeak.FixPeakPoints(Channels.Active);
		peak.Retention.Time.Value = peak.Points.Top.Time;
		peak.IsPointsEdited = peaks[index].IsPointsEdited = true;
		Channels.Active.IsPeakPointsEdited = true;
	}
}

public bool CanFlattenMergedPeaks() {
	return !IsReadOnly && ActivePeak != null && Channels.Active != null;
}

public void FlattenMergedPeaks() {
	if (!CanFlattenMergedPeaks() || !RaiseCanEdit("MergedPeaks.Flatten")) return;
	ActivePeak.FlattenMergedPeaks(Channels.Active);
	InvalidateVisual();
}

/// <summary>
/// Does nothing during a mouse capture, such as a drag, when there are no markers, or when any
/// marker is already visible. Otherwise it centres the window on the markers' average and keeps the
/// range. For example, markers at 50 and 70 with a range of 20 give a minimum of 50.
/// </summary>
public bool ScrollTimeMarkersIntoView() {
	if (IsMouseCaptured) return false;
	if (TimeMarkers == null) return false;
	if (!TimeMarkers.Any()) return false;
	if (TimeMarkers.Any(item => X.View.InRange(item.Value))) return false;
	X.View.Minimum = TimeMarkers.Average(item => item.Value) - X.View.Range / 2;
	return true;
}

/// <summary>
/// Only the main plot takes markers from a message, and only while its active channel belongs to a
/// chromatogram. Markers that are out of view are scrolled into view.
/// </summary>
void ISubscriber<IEnumerable<INumberAdapter>>.HandleMessage(IEnumerable<INumberAdapter> message) {
	if (Id != MainId) return;
	IChannelWrapper channelWrapper = Channels.Active;
	if (channelWrapper == null) return;
	if (channelWrapper.Channel.FindOwner<Welnovel.Chromatogram.Model.Chromatogram>() == null) return;
	TimeMarkers = message;
	ScrollTimeMarkersIntoView();
}

/// <param name="message">[Output]</param>
[Obsolete("Можно получить другим способом")]
void ISubscriber<double[]>.HandleMessage(double[] message) {
	// Fills a two-element buffer with the X window's minimum and maximum. Any other length is
	// ignored.
	if (Id != MainId || message.Length != 2) return;
	message[0] = X.View.Minimum;
	message[1] = X.View.Maximum;
}

/// <param name="message">[Output]</param>
[Obsolete("Можно получить другим способом")]
void ISubscriber<Channel[]>.HandleMessage(Channel[] message) {
	// Fills a one-element buffer with the active channel, or with null when none is active.
	if (Id != MainId || message.Length != 1) return;
	IChannelWrapper channelWrapper = Channels.Active;
	message[0] = channelWrapper != null ? channelWrapper.Channel : null;
}

/// <param name="message">[Output]</param>
void ISubscriber<ChromatogramPlot[]>.HandleMessage(ChromatogramPlot[] message) {
	// Lets a sender find the main plot instance through a one-element buffer.
	if (Id != MainId || message.Length != 1) return;
	message[0] = this;
}
}
}

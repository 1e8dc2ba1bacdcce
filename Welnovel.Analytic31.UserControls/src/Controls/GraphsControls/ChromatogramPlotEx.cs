/*
 * A chromatogram chart control that fits its X and Y views to channel samples, peaks, ghost
 * retention windows and time labels, as chosen by AutoScaleMode. It widens each fitted range by a
 * margin given in pixels and turned into data units. While ViewAllX and ViewAllY rewrite the
 * ranges, they detach from the ViewX/ViewY change events, then reattach and raise RangeChanged
 * once; at other times every view property change raises RangeChanged. LastViewCommand and
 * _isViewX record the last fit, which drives RangeX, RangeY and the refit on a margin change.
 * IsPreview hides labels and peak points.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.UI.Chart;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    /// <summary>
    /// Raises PropertyChanged for MarginX, MarginY, AutoScaleMode, RangeX and RangeY; RangeChanged
    /// is a separate parameterless event.
    /// </summary>
    public class ChromatogramPlotEx : ChromatogramPlot, INotifyPropertyChanged
    {
        static ChromatogramPlotEx()
        {
            // A semi-transparent dashed pen; it is frozen so one static instance can be shared by
            // every plot.
            var pen = new Pen(new SolidColorBrush(Color.FromArgb(100, 255, 0x45, 0)), 1) { DashStyle = DashStyles.Dash };
            pen.Freeze();
            GhostPen = pen;
        }

        public ChromatogramPlotEx()
        {
            // Starts listening to ViewX and ViewY so that user zooms and pans raise RangeChanged.
            SubscribeAll(true);
            Loaded += ChromatogramPlotExLoaded;
        }

        private void ChromatogramPlotExLoaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself so the automatic ViewAll runs only on the first Loaded, not each
            // time the control is reloaded.
            Loaded -= ChromatogramPlotExLoaded;
            ViewAll();
        }

        private void SubscribeAll(bool flg)
        {
            Subscribe(ViewX, flg);
            Subscribe(ViewY, flg);
        }

        private void Subscribe(INotifyPropertyChanged view, bool flg)
        {
            // Removing before adding keeps at most one subscription per view, so repeated calls
            // with true never double the handler; with false it only detaches.
            view.PropertyChanged -= ViewPropertyChanged;
            if (flg)
            {
                view.PropertyChanged += ViewPropertyChanged;
            }
        }

        private void ViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnRangeChanged();
        }

        /// <summary>
        /// Set by ViewAllX and read and cleared by ViewAllY, so an X fit followed by a Y fit is
        /// recorded as ViewAll.
        /// </summary>
        private bool _isViewX;

        #region Properties

        public static Pen GhostPen { get; private set; }

        public bool IsPreview { get; set; }

        public const string MarginXStr = "MarginX";
        private double _marginX;

        public const string MarginYStr = "MarginY";
        private double _marginY;

        public const string AutoScaleModeStr = "AutoScaleMode";
        private AutoScaleMode _autoScaleMode;

        private bool _isMsdComponentsView;
        private bool _isChinaView;

        #endregion

        #region RetentionTimeRanges

        /// <summary>
        /// Picks which extremes decide the fit. All merges every source. Peaks uses all peaks and
        /// Components uses only permanent peaks, each with ghost windows and time labels; in those
        /// two modes the channel span is not merged in but handed to Extremum.GetValid with the
        /// peak span. Any other mode uses the channel span alone.
        /// </summary>
        public Extremum GetFinalExtremum(
            Extremum channel, Extremum ghost, Extremum permanentPeak, Extremum allPeak, Extremum timeLabel)
        {
            switch (AutoScaleMode)
            {
                case AutoScaleMode.All:
                    return channel
                        .Merge(ghost)
                        .Merge(permanentPeak)
                        .Merge(allPeak)
                        .Merge(timeLabel);
                case AutoScaleMode.Peaks:
                    var hasPeaks = allPeak.Merge(ghost).Merge(timeLabel);
                    return Extremum.GetValid(hasPeaks, channel);
                case AutoScaleMode.Components:
                    var hasComps = permanentPeak.Merge(ghost).Merge(timeLabel);
                    return Extremum.GetValid(hasComps, channel);

                default:
                    return channel;
            }
        }

        protected override void RenderTimeLabels1()
        {
            // In preview, time labels, peak labels and peak points are skipped, so only what the
            // base draws apart from these appears.
            if (IsPreview) { return; }
            base.RenderTimeLabels1();
        }

        protected override void RenderTimeLabels2(DrawingContext context)
        {
            if (IsPreview) { return; }
            base.RenderTimeLabels2(context);
        }

        protected override void RenderPeakLabels(DrawingContext context, ChannelWrapper channel)
        {
            if (IsPreview) { return; }
            base.RenderPeakLabels(context, channel);
        }

        protected override void RenderPeakPoints(ChannelWrapper channel)
        {
            if (IsPreview) { return; }
            base.RenderPeakPoints(channel);
        }
        #endregion

        #region AutoScale

        public override void ViewAllX()
        {
            // Detaches first so the Minimum and Maximum writes below don't each raise
            // RangeChanged; one RangeChanged is raised at the end.
            SubscribeAll(false);

            var channel = MathEx.CalcExtremum(Channels.Ordered,
                chw => chw.Samples.StartTime,
                chw => chw.Samples.EndTime);

            var ghost = new Extremum();

            // Only integrable channels give peaks; the array is built once because it is filtered
            // three times below.
            var prks = Channels.Ordered
                .Where(a => a.IsIntegrable)
                .SelectMany(b => b.Peaks).ToArray();

            // Ghost windows come from permanent peaks that have no integrated Points; their
            // retention tolerance window stands in for the missing peak bounds.
            if (IsGhostMode)
            {
                ghost = MathEx.CalcExtremum(prks.Where(c => c.IsPermanent && c.Points == null)
                    .Select(GetRetentionRange)
                    .Where(range => range != null),
                    r => r.X, r => r.Y);
            }

            var permanentPeak = MathEx.CalcExtremum(prks
                .Where(c => c.IsPermanent && c.Points != null),
                p => p.Points.Begin.Time, p => p.Points.Top.Time, p => p.Points.End.Time);

            // Begin, Top and End times of every integrated peak, permanent or not, feed the
            // extremum.
            var allPeak = MathEx.CalcExtremum(prks.Where(a => a.Points != null), p => p.Points.Begin.Time, p => p.Points.Top.Time, p => p.Points.End.Time);

            var timeLabel = MathEx.CalcExtremum(TimeLabels, t => t.Time);

            var final = GetFinalExtremum(channel, ghost, permanentPeak, allPeak, timeLabel).MakeValid();

            //Set X range
            OriginalDeltaX = final.Delta;
            // The pixel margin is turned into data units as the difference between the values at
            // pixel MarginX and pixel 0. Example: Size 500 px, span 0..10 min and MarginX 25 give
            // 25*10/500 = 0.5, so the view becomes -0.5..10.5. The delta comes from the unwidened
            // span, so after widening it covers about 22.7 px rather than 25.
            double delta = PointToValue(X, final.Max, final.Min, MarginX) - PointToValue(X, final.Max, final.Min, 0);
            // On an inverted axis PointToValue counts down from the maximum, which makes the
            // difference negative; flipping the sign keeps the margin outward.
            if (X.Inverse) { delta = -delta; }
            var view = X.View;
            view.BeginInit();
            view.Minimum = final.Min - delta;
            view.Maximum = final.Max + delta;
            view.EndInit();

            // Records the fit so IsViewAllX reports OriginalDeltaX and a margin change triggers a
            // refit.
            LastViewCommand = ChartCommands.ViewAllX;
            _isViewX = true;
            OnPropertyChanged("RangeX");
            OnRangeChanged();
            SubscribeAll(true);
        }

        /// <summary>
        /// Returns the retention time plus or minus Percent of itself, as a PointD with the start
        /// in X and the end in Y; it returns null when no retention time is set. Example: time 5.0
        /// and Percent 2 give delta 0.1 and the pair (4.9, 5.1).
        /// </summary>
        public static PointD GetRetentionRange(Peak peak)
        {
            var retention = peak.Retention;
            var time = retention.Time.Value;
            if (time == null) { return null; }
            var delta = time.Value * retention.Time.Percent / 100;
            return new PointD(time.Value - delta, time.Value + delta);
        }

        /// <summary>
        /// Linear map from a pixel offset to a data value across helper.Size; on an inverted axis
        /// the offset is measured from the maximum.
        /// </summary>
        private double PointToValue(ViewHelper helper, double maximum, double minimum, double point)
        {
            double size = helper.Size;
            // Before layout, Size is 0. The same value is returned for any point here, so the
            // margin comes out as zero until the control has a size.
            if (size <= 0) { return minimum; }
            double range = maximum - minimum;
            if (!helper.Inverse)
            {
                return minimum + point * range / size;
            }
            return maximum - point * range / size;
        }

        /// <summary>
        /// Peak points whose time lies outside the visible X range get NaN instead of their
        /// response for the Y fit.
        /// </summary>
        private double GetYValue(View view, TimeResponse timeResponse)
        {
            if (!view.InRange(timeResponse.Time)) { return double.NaN; }
            return timeResponse.Response;
        }

        public override void ViewAllY()
        {
            SubscribeAll(false);

            // The largest Y span found in MSD components view; it is later given to every channel
            // so that all channels show the same height.
            double maxY = 0;
            // ViewsY groups channels by the Y View they share (the group key); each group is
            // fitted once from the merged extremes of its channels.
            foreach (var views in ViewsY)
            {
                Extremum final = null;

                foreach (var channel in views)
                {
                    // Only samples inside the current X view count, so the Y fit depends on the X
                    // range that is already set.
                    var chnlView = X.View;
                    var samples = channel.Samples;
                    int startIndex = Math.Max(0, samples.TimeToIndex(chnlView.Minimum, false));
                    // Both indices are clamped to the data; with empty Data endIndex is -1 and the
                    // loop adds nothing.
                    int endIndex = Math.Min(samples.Data.Count - 1, samples.TimeToIndex(chnlView.Maximum, false));

                    var sample = new Extremum();
                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        sample.AddValue(samples.Data[i]);
                    }
                    Extremum permanentPeak = new Extremum();
                    Extremum peak = new Extremum();

                    if (channel.IsIntegrable)
                    {
                        var prks = channel.Peaks.Where(a => a.Points != null).ToArray();
                        permanentPeak = MathEx.CalcExtremum(prks.Where(a => a.IsPermanent),
                                p => GetYValue(chnlView, p.Points.Begin),
                                p => GetYValue(chnlView, p.Points.Top),
                                p => GetYValue(chnlView, p.Points.End));

                        peak = MathEx.CalcExtremum(prks,
                                p => GetYValue(chnlView, p.Points.Begin),
                                p => GetYValue(chnlView, p.Points.Top),
                                p => GetYValue(chnlView, p.Points.End));
                    }

                    // Ghost windows and time labels carry only times, so they are passed empty for
                    // the response axis.
                    var entScale = GetFinalExtremum(sample, new Extremum(), permanentPeak, peak, new Extremum()).MakeValid();

                    final = final == null ? entScale : final.Merge(entScale);

                    // Updated inside the channel loop, so it tracks the running span of the group
                    // merged so far.
                    if (IsMsdComponentsView)
                    {
                        maxY = Math.Max(final.Delta, maxY);
                    }
                }

                if (final != null)
                {
                    ApplyExtremum(views.Key, final);
                }
            }

            // Each channel's Y view is reset to start at its current Minimum, which already
            // includes its margin, and to span maxY. ApplyExtremum then adds the margin again.
            // Example: maxY 1000 and Minimum -20 give -20..980 before the margin.
            if (IsMsdComponentsView)
            {
                foreach (var wrapper in Channels)
                {
                    var wrapperView = wrapper.ViewY;
                    var extr = new Extremum();
                    extr.AddValue(wrapperView.Minimum);
                    extr.AddValue(wrapperView.Minimum + maxY);

                    ApplyExtremum(wrapper.ViewY, extr);
                }
            }

            SubscribeAll(true);
            // Becomes ViewAll when ViewAllX ran just before, otherwise ViewAllY; clearing _isViewX
            // means a later lone Y fit is not taken for a full fit.
            LastViewCommand = _isViewX ? ChartCommands.ViewAll : ChartCommands.ViewAllY;
            _isViewX = false;
            OnPropertyChanged("RangeY");
            OnRangeChanged();
        }

        private void ApplyExtremum(View view, Extremum extr)
        {
            // Overwritten for each view it is applied to, so after ViewAllY, RangeY reports the
            // span of the last view fitted.
            OriginalDeltaY = extr.Max - extr.Min;
            var delta = PointToValue(Y, extr.Max, extr.Min, MarginY)
                - PointToValue(Y, extr.Max, extr.Min, 0);
            if (Y.Inverse) { delta = -delta; }
            view.BeginInit();
            view.Minimum = extr.Min - delta;
            view.Maximum = extr.Max + delta;
            view.EndInit();
        }

        public double MarginX
        {
            get { return _marginX; }
            set
            {
                _marginX = value;
                OnMarginChanged();
                OnPropertyChanged(MarginXStr);
            }
        }

        public double MarginY
        {
            get { return _marginY; }
            set
            {
                _marginY = value;
                OnMarginChanged();
                OnPropertyChanged(MarginYStr);
            }
        }

        /// <summary>
        /// Only a full ViewAll is redone; after a single-axis fit or a manual zoom the new margin
        /// waits for the next fit.
        /// </summary>
        private void OnMarginChanged()
        {
            if (LastViewCommand == ChartCommands.ViewAll)
            {
                ViewAll();
            }
        }

        public AutoScaleMode AutoScaleMode
        {
            get { return _autoScaleMode; }
            set
            {
                ApplyAutoScaleMode(value);
                OnPropertyChanged(AutoScaleModeStr);
            }
        }

        /// <summary>
        /// The field is stored before ViewAll runs, because GetFinalExtremum reads AutoScaleMode
        /// during the refit. Unknown modes get the same flags as All.
        /// </summary>
        private void ApplyAutoScaleMode(AutoScaleMode value)
        {
            _autoScaleMode = value;
            switch (value)
            {
                case AutoScaleMode.All:
                    ViewAllFlags = ViewAllFlags.Samples |
                                   ViewAllFlags.AllPeaks |
                                   ViewAllFlags.PermanentPeaks |
                                   ViewAllFlags.TimeLabels;
                    break;
                case AutoScaleMode.Peaks:
                    ViewAllFlags = ViewAllFlags.AllPeaks |
                                   ViewAllFlags.PermanentPeaks;
                    break;
                case AutoScaleMode.Components:
                    ViewAllFlags = ViewAllFlags.PermanentPeaks;
                    break;
                default:
                    ViewAllFlags = ViewAllFlags.Samples |
                                   ViewAllFlags.AllPeaks |
                                   ViewAllFlags.PermanentPeaks |
                                   ViewAllFlags.TimeLabels;
                    break;
            }
            // The refit runs even when the mode has not changed.
            ViewAll();
        }

        /// <summary>
        /// Has no backing notification; the setter only refits with the current mode.
        /// </summary>
        public bool IsMsdComponentsView
        {
            get { return _isMsdComponentsView; }
            set
            {
                _isMsdComponentsView = value;
                ApplyAutoScaleMode(AutoScaleMode);
            }
        }

        public bool IsChinaView
        {
            get
            {
                return _isChinaView;
            }
            set
            {
                _isChinaView = value;
                ApplyChinaView();
            }
        }

        /// <summary>
        /// In China view all channels share one View instance, so a single Y fit scales them
        /// together. Otherwise each channel gets its own new View, which discards the previous Y
        /// ranges until the refit below.
        /// </summary>
        private void ApplyChinaView()
        {
            if (IsChinaView)
            {
                var view = new View();
                foreach (var wrapper in Channels)
                {
                    wrapper.ViewY = view;
                }
            }
            else
            {
                foreach (var wrapper in Channels)
                {
                    wrapper.ViewY = new View();
                }
            }

            // Keeps ViewY on the active channel's view; a replaced View would otherwise leave
            // ViewY pointing at an object no channel uses.
            if (Channels.Active != null)
            {
                ViewY = Channels.Active.ViewY;
            }

            ApplyAutoScaleMode(AutoScaleMode);
        }

        /// <summary>
        /// In China view the new channel joins the active channel's shared Y view. A position past
        /// Count appends; a negative one appends too but skips ViewLast. Example: with Count 3,
        /// insertPos 5 appends and calls ViewLast, and insertPos -1 appends only.
        /// </summary>
        public void InsertChannel(int insertPos, ChannelWrapper channelWrapper)
        {
            if (IsChinaView && Channels.Active != null)
            {
                channelWrapper.ViewY = Channels.Active.ViewY;
            }
            if (insertPos >= 0 && insertPos <= Channels.Count)
            {
                Channels.Insert(insertPos, channelWrapper);
            }
            else
            {
                Channels.Add(channelWrapper);
            }
            if (insertPos >= 0)
            {
                ViewLast();
            }
        }

        public double OriginalDeltaX { get; protected set; }

        public double OriginalDeltaY { get; protected set; }

        public bool IsViewAllX
        {
            get
            {
                return LastViewCommand == ChartCommands.ViewAll ||
                              LastViewCommand == ChartCommands.ViewAllX;
            }

        }

        public bool IsViewAllY
        {
            get
            {
                return LastViewCommand == ChartCommands.ViewAll ||
                    LastViewCommand == ChartCommands.ViewAllY;
            }
        }

        /// <summary>
        /// After a fit this reports the fitted data span without its margin; after a zoom it
        /// reports the view's own Range.
        /// </summary>
        public double RangeX
        {
            get
            {
                return IsViewAllX ? OriginalDeltaX : ViewX.Range;
            }
        }

        public double RangeY
        {
            get
            {
                return IsViewAllY ? OriginalDeltaY : ViewY.Range;
            }
        }

        private bool _isGhostMode;

        /// <summary>
        /// Redraws only; the ghost windows change the X fit only at the next ViewAllX.
        /// </summary>
        public bool IsGhostMode
        {
            get { return _isGhostMode; }
            set
            {
                _isGhostMode = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Draws each ghost retention window of permanent unintegrated peaks as two dashed lines
        /// with the peak name between them. The -90° rotation maps (a, b) to screen (b, -a), so
        /// lines drawn from (0, f) to (-Height, f) become vertical lines at screen x f running the
        /// full height. A window is drawn when either bound is in view.
        /// </summary>
        private void ChromatogramPlotExRender(DrawingContext context, ViewHelper x, ViewHelper y)
        {
            var sz = RenderSize;
            RotateTransform trf = new RotateTransform(-90, 0, 0);
            var mainWin = GuiUtils.MainWindow;
            Typeface typeFace = new Typeface(mainWin.FontFamily, mainWin.FontStyle, mainWin.FontWeight, mainWin.FontStretch);
            context.PushTransform(trf);
            foreach (var peaks in Channels.Where(a => a.IsIntegrable))
            {
                foreach (var peak in peaks.Peaks.Where(a => a.IsPermanent && a.Points == null))
                {
                    var range = GetRetentionRange(peak);
                    if (range != null)
                    {
                        if (x.View.InRange(range.X) || x.View.InRange(range.Y))
                        {
                            var funcVal1 = x.ValueToPoint(range.X);
                            var funcVal2 = x.ValueToPoint(range.Y);
                            context.DrawLine(GhostPen,
                                new Point(0, funcVal1),
                                new Point(-sz.Height, funcVal1));
                            context.DrawLine(GhostPen,
                                new Point(0, funcVal2),
                                new Point(-sz.Height, funcVal2));
                            var txt = new FormattedText(peak.Name, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                                typeFace, mainWin.FontSize, Brushes.OrangeRed);
                            // Centres the text between the two lines; after rotation it reads
                            // upward along the top edge.
                            var txtMidY = (funcVal2 - funcVal1) / 2 + funcVal1 - txt.Height / 2;
                            var txtMinX = txt.Width;
                            // A white box behind the name keeps it readable over the traces.
                            context.DrawRectangle(Brushes.White,
                                null,
                                new Rect(
                                    -txtMinX,
                                    txtMidY,
                                    txt.Width,
                                    txt.Height));
                            context.DrawText(txt, new Point(-txtMinX, txtMidY));
                        }
                    }
                }
            }
            context.Pop();
        }
        #endregion

        #region RangeChanged

        /// <summary>
        /// Occurs after X- or Y- Range has been changed (not before-change)
        /// </summary>
        public event Action RangeChanged;

        /// <summary>
        /// Raised after each fit and, while subscribed, on any ViewX or ViewY property change.
        /// </summary>
        protected void OnRangeChanged()
        {
            var handler = RangeChanged;
            if (handler != null) { handler(); }
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}

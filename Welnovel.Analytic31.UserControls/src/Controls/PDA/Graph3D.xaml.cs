/*
 * Shows the active 3D detector channel as an isoplot with a cross marker. The marker's X position
 * is a time and drives a spectrum at that time. Its Y position is a wavelength and drives a
 * chromatogram at that wavelength. Four binders follow the DataContext, and a change of active
 * channel leads to Refresh, which calls Render and reloads everything. Side graphs are redrawn
 * synchronously during a full render or record, and otherwise queued through two AsyncRuner
 * instances. Mode3D switches between the normal view, peak suppression (which draws from the
 * shared PeakSuppressionData) and library mode (peak clarity and library spectra).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.PDA;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls;
using Welnovel.Analytic31.UserControls.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;
using Welnovel.Controls.Common;
using Welnovel.UI.Chart;
using StackPanel = System.Windows.Controls.StackPanel;
using Point = System.Windows.Point;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Логика взаимодействия для Graph3D.xaml
    /// </summary>
    public partial class Graph3D : INotifyPropertyChanged, IAnalytic31Graph3DControl, IAnalyticRecordRedrawControl, IAnalytic31ViewControl
    {
        /// <summary>
        /// Any property change on these settings redraws both side graphs; see the handler at the
        /// end of the constructor.
        /// </summary>
        private readonly Graph3DSettings _graph3DSettings = new Graph3DSettings();
        /// <summary>
        /// These four binders are re-bound to each new DataContext in Graph3DDataContextChanged;
        /// their Changed events drive refresh and clarity rendering.
        /// </summary>
        private readonly Channels3DBind _channels3DBind = new Channels3DBind();
        private readonly Active3DChannelBind _active3DChannelBind = new Active3DChannelBind();
        private readonly SelectedPeakBind _selectedPeakBind = new SelectedPeakBind();
        private readonly SelectedPeaksBind _selectedPeaksBind = new SelectedPeaksBind();
        /// <summary>
        /// Palettes are indexed by position: component colors go to peak spectra and library colors
        /// go to library search spectra.
        /// </summary>
        private ColorsDic _componentColorDic;
        private ColorsDic _libraryColorDic;

        /// <summary>
        /// _asyncRunerX queues spectrum redraws (SyncRedrawSpectrGraph) and _asyncRunerY queues
        /// fixed-wavelength chromatogram redraws; the asynchronous paths always pass false as the
        /// argument.
        /// </summary>
        private readonly AsyncRuner _asyncRunerX;
        private readonly AsyncRuner _asyncRunerY;
        /// <summary>
        /// Shared peak-suppression state (wave time, wavelength, suppression length, intersect
        /// points, spectrum graphs); the marker handlers, the suppression spin edit and the
        /// suppression spectrum drawing all read or write it.
        /// </summary>
        private readonly PeakSuppressionData _psd = new PeakSuppressionData();

        /// <summary>
        /// Isoplot hosted by _isoChart; its MarkerX is snapped with NearestTime and its MarkerY
        /// with NearestWave.
        /// </summary>
        private readonly IsoPlot _graph;
        private double _channelWidth;
        private double _suppresionChannelWidth;
        private LabeledPoint[] _borderPoints;

        /// <summary>
        /// Holds the wrapper built by RenderClarityPeak; the same instance is the converter
        /// parameter of the clarity binding.
        /// </summary>
        [Localizable(false)] public static readonly DependencyProperty PeakClarityWrapperProperty =
            DependencyProperty.Register("PeakClarityWrapper",
                typeof(PeakClarityWrapper), typeof(Graph3D), new PropertyMetadata(null));

        /// <summary>
        /// Serves both as the PropertyChanged name and as the binding path in RenderClarityPeak, so
        /// it has to match the ClarityValue property name.
        /// </summary>
        [Localizable(false)]
        public const string ClarityValueStr = "ClarityValue";

        /// <summary>
        /// Written through a OneWayToSource binding from the clarity plot's MarkerX, converted by
        /// TimeToClarityConveter.
        /// </summary>
        private double _clarityValue;

        /// <summary>
        /// Library search results currently selected; null means no library spectra are drawn.
        /// </summary>
        private DMDFoundResult[] _foundResult;

        public Graph3D()
        {
            // _graph is taken from the loaded XAML, and it must be assigned before the bindings
            // below use it as their source.
            InitializeComponent();
            _componentColorDic = ColorsDic.CreateComponentDic();
            _libraryColorDic = ColorsDic.CreateLibDic();
            _graph = _isoChart.Plot;
            _active3DChannelBind.Changed += Active3DChannelBindChanged;
            _selectedPeakBind.Changed += SelectedPeakBindChanged;
            _selectedPeaksBind.Changed += SelectedPeaksBindChanged;
            DataContextChanged += Graph3DDataContextChanged;
            resultTable.SetDataGridProps("#PDAResultTable", null, StorageType.Project);

            // The spectrum chart's X marker and the isoplot's wavelength marker follow each other
            // in both directions, so dragging on the spectrum chart moves the isoplot cross.
            _spectrChart.Plot.SetBinding(PointsPlot.MarkerXProperty, new Binding("MarkerY")
            {
                Source = _graph,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            // Both spectrum-style charts use the isoplot's wavelength view as their X view, while
            // the fixed-wavelength chart's X view is bound to the isoplot's time view.
            _fixedTimeChart.Plot.ViewX = _graph.ViewY;
            _spectrChart.Plot.ViewX = _graph.ViewY;
            _fixedWaveChart.Plot.SetBinding(Plot.ViewXProperty, new Binding("ViewX") { Source = _graph });

            // Marker moves on the isoplot are routed to OnMarkerY and OnMarkerX, which update _psd
            // and queue side-graph redraws.
            GuiUtils.Subscribe(IsoPlot.MarkerYProperty, typeof(IsoPlot), _graph, OnMarkerY);
            GuiUtils.Subscribe(IsoPlot.MarkerXProperty, typeof(IsoPlot), _graph, OnMarkerX);

            _asyncRunerX = new AsyncRuner(SyncRedrawSpectrGraph, true);
            _asyncRunerY = new AsyncRuner(SyncRedrawClassicChannelGraph, true);

            // Suppression data matters only in PeakSuppression mode. A new suppression time
            // changes only the spectrum, while a new suppression length changes both the
            // suppression chromatogram and the spectrum.
            _psd.PropertyChanged += (sender, args) =>
            {
                if (Mode3D != Mode3D.PeakSuppression)
                    return;
                if (args.PropertyName == "WaveSuppressionTime")
                    RedrawSpectrGraph(false);
                if (args.PropertyName == "WaveSuppressionLength")
                {
                    RedrawClassicChannelGraph(false);
                    RedrawSpectrGraph(false);
                }
            };
            // The suppression spin edit does not step by a fixed delta; it jumps between the
            // intersect points.
            _dseSuppresionY.NextValueDelegate = NextWaveSuppressionLength;
            _dseSuppresionY.PrevValueDelegate = PrevWaveSuppressionLength;
            CreateCommands();

            _graph3DSettings.PropertyChanged += (sender, args) =>
            {
                RedrawClassicChannelGraph(false);
                RedrawSpectrGraph(false);
            };
        }

        public Graph3DSettings Graph3DSettings
        {
            get { return _graph3DSettings; }
        }

        [Localizable(false)]
        public void SetId(string id, UniversalStorage storage)
        {
            _graph3DSettings.Register(storage,id);
            storage.Register(id + "Mode3D", () => Mode3D, a => Mode3D = (Mode3D)a, null);
        }

        /// <summary>
        /// Steps forward to the next intersect point; a negative index or a step past the last
        /// point leaves the value unchanged. Example with points [400, 450, 500]: if current is 450
        /// and GetIndex points at 450, the result is 500; if current is 460 and GetIndex points at
        /// 450, which is not above 460, the result is points[index + 1] = 500.
        /// </summary>
        private double NextWaveSuppressionLength()
        {
            double current = _psd.WaveSuppressionLength;
            List<double> points = _psd.IntersectPoints;
            int index = Utils.GetIndex(current, points);
            if (index < 0)
                return current;
            if (Utils.IsSame(current, points[index], double.Epsilon))
                return GetArrayValue(points, index + 1, current);
            return points[index] > current ? points[index] : GetArrayValue(points, index + 1, current);
        }

        /// <summary>
        /// Mirror of NextWaveSuppressionLength going backwards. With points [400, 450, 500] and
        /// current 450 at index 1, the result is 400; with current 400 at index 0, index -1 is out
        /// of range, so the value stays 400.
        /// </summary>
        private double PrevWaveSuppressionLength()
        {
            double current = _psd.WaveSuppressionLength;
            List<double> points = _psd.IntersectPoints;
            int index = Utils.GetIndex(current, points);
            if (index < 0)
                return current;
            if (Utils.IsSame(current, points[index], double.Epsilon))
                return GetArrayValue(points, index - 1, current);
            return points[index] < current ? points[index] : GetArrayValue(points, index - 1, current);
        }

        /// <summary>
        /// Index guard for the stepping methods; an out-of-range index returns defValue, so
        /// stepping past either end is a no-op.
        /// </summary>
        private double GetArrayValue(IList<double> ar, int index, double defValue)
        {
            if (index >= ar.Count || index < 0)
                return defValue;
            return ar[index];
        }

        /// <summary>
        /// The time marker moved. The time is snapped to the nearest sampled time of the channel
        /// for _psd, and a spectrum redraw is queued. In suppression mode the fixed-wavelength
        /// chart shows the time markers, so it is invalidated to move them.
        /// </summary>
        private void OnMarkerX(object sender, EventArgs e)
        {
            FixChannel3D activeChannel = GetRenderChannel();
            if (activeChannel == null)
                return;
            _psd.WaveTime = activeChannel.NearestTime(_graph.MarkerX);
            RedrawSpectrGraph(false);
            if (Mode3D == Mode3D.PeakSuppression)
                _fixedWaveChart.Plot.InvalidateVisual();
        }

        /// <summary>
        /// The wavelength marker moved. The wavelength is snapped to the nearest channel wavelength
        /// and a chromatogram redraw is queued; in suppression mode the spectrum chart, which draws
        /// from _psd, is redrawn as well.
        /// </summary>
        private void OnMarkerY(object sender, EventArgs e)
        {
            FixChannel3D activeChannel = GetRenderChannel();
            if (activeChannel == null)
                return;
            _psd.WaveLength = activeChannel.NearestWave(_graph.MarkerY);
            RedrawClassicChannelGraph(false);
            if (Mode3D == Mode3D.PeakSuppression)
                RedrawSpectrGraph(false);
        }

        /// <summary>
        /// Width passed to PDAWork when building the fixed-wavelength chromatogram; every set
        /// redraws and notifies, even when the value is unchanged.
        /// </summary>
        public double ChannelWidth
        {
            get { return _channelWidth; }
            set
            {
                _channelWidth = value;
                RedrawClassicChannelGraph(false);
                OnPropertyChanged("ChannelWidth");
            }
        }

        /// <summary>
        /// Width of the suppression wavelength band passed to CreatePDAChannelEx; like
        /// ChannelWidth, there is no equality check.
        /// </summary>
        public double SuppresionChannelWidth
        {
            get { return _suppresionChannelWidth; }
            set
            {
                _suppresionChannelWidth = value;
                RedrawClassicChannelGraph(false);
                OnPropertyChanged("SuppresionChannelWidth");
            }
        }

        /// <summary>
        /// Stored in _psd and used as the second draggable time marker on the fixed-wavelength
        /// chart in the suppression and library modes.
        /// </summary>
        public double WaveSuppressionTime
        {
            get { return _psd.WaveSuppressionTime; }
            set
            {
                _psd.WaveSuppressionTime = value;
                OnPropertyChanged("WaveSuppressionTime");
            }
        }

        /// <summary>
        /// Alias of the isoplot's time marker, so writing it through a NumberAdapter from SetupView
        /// moves the cross and fires OnMarkerX.
        /// </summary>
        internal double MarkerWaveTime
        {
            get { return _graph.MarkerX; }
            set { _graph.MarkerX = value; }
        }

        /// <summary>
        /// The heights are kept so that the component row and the graph row can be restored when
        /// the control returns to Library mode; the defaults are Auto and 1*.
        /// </summary>
        private Mode3D _mode3D = Mode3D.NormalView;
        private GridLength prevComponentHeight = GridLength.Auto;
        private GridLength prevGraphHeight = new GridLength(1, GridUnitType.Star);

        /// <summary>
        /// Setting the same mode does nothing. Leaving Library saves the current row heights.
        /// Entering Library restores them with a limit of 200 on the component row; every other
        /// mode collapses the component row and the splitter to zero. SetupView runs before the
        /// synchronous redraws so that markers and channel wrappers suit the new mode.
        /// </summary>
        public Mode3D Mode3D
        {
            get { return _mode3D; }
            set
            {
                if (_mode3D == value) return;
                if (_mode3D == Mode3D.Library && value != Mode3D.Library)
                {
                    prevGraphHeight = rd4Graph.Height;
                    prevComponentHeight = rdComponent.Height;
                }
                _mode3D = value;
                if (value == Mode3D.Library)
                {
                    rdComponent.SetLimit(200);
                    rdComponent.Height = prevComponentHeight;
                    rdSplitter.Height = GridLength.Auto;
                    rd4Graph.Height = prevGraphHeight;
                }
                else
                {
                    rdComponent.SetLimit(0);
                    rdComponent.Height = new GridLength(0);
                    rdSplitter.Height = new GridLength(0);
                    rd4Graph.Height = new GridLength(1, GridUnitType.Star);
                }

                SetupView();
                RedrawClassicChannelGraph(true);
                RedrawSpectrGraph(true);
                RenderClarityPeak();
                OnPropertyChanged("Mode3D");
            }
        }


        public object Chart3D
        {
            get { return GuiUtils.GetChart3D(); }
        }

        #region Установка и изменение данных

        /// <summary>
        /// The new DataContext is pushed into all four binders; the active-channel binder then
        /// raises Changed, which leads to Refresh.
        /// </summary>
        private void Graph3DDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _channels3DBind.Bind(DataContext);
            _active3DChannelBind.Bind(DataContext);
            _selectedPeakBind.Bind(DataContext);
            _selectedPeaksBind.Bind(DataContext);
        }

        /// <summary>
        /// Both arguments are ignored; any change of the active channel triggers a full refresh.
        /// </summary>
        private void Active3DChannelBindChanged(object arg1, string arg2)
        {
            Refresh();
        }

        /// <summary>
        /// _psd.Channel3D is set before Render so that the redraws triggered there see the new
        /// channel.
        /// </summary>
        private void Refresh()
        {
            UpdateActive3DChannelSelector();

            _psd.Channel3D = GetRenderChannel();
            Render();
        }

        /// <summary>
        /// Nothing is redrawn here; the refresh comes from Active3DChannelBindChanged when the
        /// binder raises Changed.
        /// </summary>
        private void ChangeActiveChannel(FixChannel3D channel)
        {
            IAnalytic31View view = DataContext as IAnalytic31View;
            if (view != null)
                view.Active3DChannel = channel;
        }

        /// <summary>
        /// The placeholder "()" is shown when there is no active channel.
        /// </summary>
        private void UpdateActive3DChannelSelector()
        {
            FixChannel3D channel = GetRenderChannel();
            if (channel == null)
                channelSelector.Text = "()";
            else
                channelSelector.Text = channel.Name;
        }

        /// <summary>
        /// A popup menu of the available 3D channels is built on mouse-up; with no channel list, no
        /// menu is shown.
        /// </summary>
        private void ChannelSelectorPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            List<FixChannel3D> channels = _channels3DBind.Channels3D;
            FixChannel3D activeChannel = _active3DChannelBind.Active3DChannel;
            if (channels == null)
                return;
            List<MenuItem> menuItems = new List<MenuItem>();
            foreach (FixChannel3D channel in channels)
            {
                TextBlock textBlock = UserControlClasses.CreateTextBlock(channel.Name, ControlType.MenuItem);
                textBlock.ToolTip = channel.Name;
                MenuItem menuItem = new MenuItem
                {
                    Header = textBlock,
                    IsChecked = activeChannel == channel,
                };
                // The active channel is checked and gets no click handler, so choosing it again
                // does nothing.
                if (activeChannel != channel)
                {
                    // A per-item local is captured, so each click handler selects its own channel.
                    FixChannel3D selectedChannel = channel;
                    menuItem.Click += (o, args) => { ChangeActiveChannel(selectedChannel); };
                }
                menuItems.Add(menuItem);
            }
            // The menu is attached to the clicked element and opened right away, not on
            // right-click.
            ContextMenu contextMenu = UserControlClasses.CreateContextMenu(null, menuItems.ToArray());
            ((FrameworkElement)sender).ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
        }

        #endregion

        #region Отрисовка

        /// <summary>
        /// Single source of the channel being drawn; it is null when the view has no active
        /// channel.
        /// </summary>
        private FixChannel3D GetRenderChannel()
        {
            return _active3DChannelBind.Active3DChannel;
        }

        /// <summary>
        /// Errors are logged rather than rethrown, so a bad channel leaves the previous drawing in
        /// place instead of breaking the control.
        /// </summary>
        private void Render()
        {
            try
            {
                FixChannel3D channel = GetRenderChannel();
                if (channel == null)
                {
                    // With no channel the plot is emptied and the spin edits are unbound, so they
                    // stop following a channel that is gone.
                    _graph.Scans.Data = new List<float>();
                    BindingOperations.ClearAllBindings(_dseMarkerY);
                    BindingOperations.ClearAllBindings(_dseMarkerX);
                    BindingOperations.ClearAllBindings(_dseSuppresionY);
                }
                else
                {
                    // One converter for this channel snaps both spin-edit values, with
                    // DecimateType picking the wavelength or the time axis.
                    Decimator3DChannel converter = new Decimator3DChannel(channel);
                    Binding binding = new Binding("MarkerY")
                    {
                        Source = _graph,
                        Converter = converter,
                        ConverterParameter = DecimateType.MarkerY
                    };
                    _dseMarkerY.SetBinding(DoubleSpinEdit.ValueProperty, binding);
                    _dseMarkerY.Delta = channel.StepScan;
                    binding = new Binding("MarkerX")
                    {
                        Source = _graph,
                        Converter = converter,
                        ConverterParameter = DecimateType.MarkerX
                    };
                    _dseMarkerX.SetBinding(DoubleSpinEdit.ValueProperty, binding);
                    // The time step is one over Frequency times 60; for example, Frequency 10
                    // gives a step of 1/600.
                    _dseMarkerX.Delta = 1.0 / (channel.Frequency * 60);

                    binding = new Binding("WaveSuppressionLength")
                    {
                        Source = _psd
                    };
                    _dseSuppresionY.SetBinding(DoubleSpinEdit.ValueProperty, binding);

                    // The scan geometry is copied from the channel so the isoplot can map times
                    // and wavelengths onto its data.
                    _graph.Scans.Data = channel.Data;
                    _graph.Scans.Frequency = channel.Frequency;
                    _graph.Scans.StartTime = channel.StartTime;
                    _graph.Scans.StartScan = channel.StartScan;
                    _graph.Scans.EndScan = channel.EndScan;
                    _graph.Scans.CountPerScan = channel.CountPerScan;
                }
                // View reset, then centered markers, synchronous side-graph redraws, mode setup
                // and color normalization.
                _graph.ViewAll();
                ShowCrossMarker();
                RedrawClassicChannelGraph(true);
                RedrawSpectrGraph(true);
                RenderClarityPeak();
                SetupView();
                _graph.NormalizeColors();

                // A second ViewAll is queued after a 1000 delay and then posted again to the GUI
                // thread.
                Utils.BeginInvoke(() => GuiUtils.BeginInvoke(() => _graph.ViewAll()), 1000);
            }
            catch (Exception e)
            {
                StaticLog.Log(e, false);
            }
        }

        /// <summary>
        /// Full renders and record redraws run synchronously; marker or setting changes are queued
        /// through _asyncRunerY with isRender false.
        /// </summary>
        private void RedrawClassicChannelGraph(bool isRender, bool inRecord = false)
        {
            if (isRender || inRecord)
                SyncRedrawClassicChannelGraph(true, inRecord);
            else
                _asyncRunerY.AsyncExecute(false);
        }

        /// <summary>
        /// Same split as RedrawClassicChannelGraph, using _asyncRunerX.
        /// </summary>
        private void RedrawSpectrGraph(bool isRender)
        {
            if (isRender)
                SyncRedrawSpectrGraph(true);
            else
                _asyncRunerX.AsyncExecute(false);
        }

        /// <summary>
        /// AsyncRuner entry point; value is the boxed isRender flag.
        /// </summary>
        private void SyncRedrawClassicChannelGraph(object value)
        {
            SyncRedrawClassicChannelGraph((bool)value, false);
        }

        /// <summary>
        /// Builds the chromatogram at the isoplot's MarkerY wavelength on _fixedWaveChart. In
        /// Library mode neither channel branch runs, and only the redraw or ViewAll at the end
        /// happens.
        /// </summary>
        private void SyncRedrawClassicChannelGraph(bool isRender, bool inRecord)
        {
            FixChannel3D channel = GetRenderChannel();
            if (channel == null)
                return;

            double time = _graph.MarkerY;

            var chart = _fixedWaveChart.Plot;
            if (Mode3D == Mode3D.NormalView || Mode3D == Mode3D.PeakSuppression)
            {
                IChannelWrapper channelWrapper = FindChannelWrapper(chart.Channels, ChannelType.WaveChannel);
                channelWrapper.Color = _graph3DSettings.WaveSpectrColor;
                // During incremental redraws the existing channel is passed to CreatePDAChannel,
                // and during a full render null is passed; the result is then copied into the
                // wrapper's channel.
                Channel pdaChannel = PDAWork.CreatePDAChannel(channel, time, ChannelWidth, isRender ? null : channelWrapper.Channel);
                PDAWork.CopyPDAChannel(pdaChannel, channelWrapper.Channel);

                channelWrapper.Name = pdaChannel.Name;
            }
            // Suppression mode adds a second chromatogram, built from the current wavelength and
            // the suppression wavelength with their respective widths.
            if (Mode3D == Mode3D.PeakSuppression)
            {
                Channel tmpChannel = PDAWork.CreatePDAChannelEx(channel, _psd.WaveLength, ChannelWidth,
                    _psd.WaveSuppressionLength, SuppresionChannelWidth);
                ChannelWrapper channelWrapper = (ChannelWrapper)FindChannelWrapper(chart.Channels, ChannelType.WaveSuppressionChannel);
                channelWrapper.Color = _graph3DSettings.WaveSuppressionColor;
                channelWrapper.Name = tmpChannel.Name;
                channelWrapper.Channel.Name = tmpChannel.Name;
                channelWrapper.Channel.Samples = tmpChannel.Samples;
            }
            // Record and incremental redraws keep the user's zoom, and only a full render resets
            // the view.
            if (inRecord)
                UserControlClasses.Redraw(chart);
            else if (isRender)
                chart.ViewAll();
            else
                UserControlClasses.Redraw(chart);
        }

        /// <summary>
        /// The matches are copied with ToArray first, because removing items while enumerating a
        /// standard collection throws.
        /// </summary>
        private void DeleteChannels(ICollection<ChannelWrapper> channels, Func<ChannelWrapper, bool> predicate)
        {
            foreach (ChannelWrapper channelWrapper in channels.Where(a=>predicate(a)).ToArray())
                channels.Remove(channelWrapper);
        }

        /// <summary>
        /// view.SpectrChannel is cleared first, so it stays null in Library mode or with no
        /// channel; without an IAnalytic31View nothing is drawn.
        /// </summary>
        private void SyncRedrawSpectrGraph(object value)
        {
            bool isRender = (bool)value;
            FixChannel3D channel = GetRenderChannel();

            IAnalytic31View view = DataContext as IAnalytic31View;
            if (view != null)
                view.SpectrChannel = null;
            else
                return;

            if (channel == null || Mode3D == Mode3D.Library)
                return;

            // Peak and library spectra left over from Library mode (ChannelWrapperTag) are removed
            // before drawing the normal or suppression spectrum.
            DeleteChannels(_fixedTimeChart.Plot.Channels,a=>a is ChannelWrapperTag);

            if (Mode3D == Mode3D.NormalView)
            {
                var chart = _fixedTimeChart.Plot;
                var isoChart = _graph;

                IChannelWrapper channelWrapper = FindChannelWrapper(chart.Channels, ChannelType.Spectr);
                channelWrapper.Color = _graph3DSettings.WaveSpectrColor;
                // The isoplot fills the spectrum channel for the marker time; the channel is then
                // published to the view.
                isoChart.Scans.TimeToChannel(isoChart.MarkerX, channelWrapper.Channel);
                channelWrapper.Name = channelWrapper.Channel.Name + " " + _isoChart.AxisX.Label;
                view.SpectrChannel = channelWrapper.Channel;

                if (isRender)
                    chart.ViewAllY();
                else
                    UserControlClasses.Redraw(chart);
            }
            else if (Mode3D == Mode3D.PeakSuppression)
            {
                PointsPlot chart = _spectrChart.Plot;
                // The view state is saved before Clear and restored after the polylines are added,
                // so redraws keep the zoom.
                byte[] state = chart.ViewState;

                PeakSuppressionData gd = _psd;
                chart.Clear();
                {
                    // The drawing order is: the spectrum, the suppression spectrum, a horizontal
                    // line at Y across the X extremum, vertical lines at each intersect point
                    // spanning the intensity extremum, and finally the selected suppression
                    // wavelength.
                    chart.AddPolyline(gd.WaveSpectrGraph, _graph3DSettings.WaveSpectrColor, false);
                    chart.AddPolyline(gd.WaveSuppressionSpectrGraph, _graph3DSettings.WaveSuppressionColor, false);

                    double y = gd.Y;
                    if (!double.IsNaN(y))
                        chart.AddPolyline(new[]
                        {
                            new LabeledPoint(gd.ExtremumX.Min,y),
                            new LabeledPoint(gd.ExtremumX.Max,y),
                        }, _graph3DSettings.HorizontalLineColor, false);

                    double minIntensity = gd.ExtremumY.Min;
                    double maxIntensity = gd.ExtremumY.Max;
                    foreach (double point in gd.IntersectPoints)
                        chart.AddPolyline(
                            new[]
                            {
                                new LabeledPoint(point, minIntensity),
                                new LabeledPoint(point, maxIntensity)
                            }, _graph3DSettings.IntersectPointsColor, false);

                    double wsl = gd.WaveSuppressionLength;
                    if (!double.IsNaN(wsl))
                        chart.AddPolyline(
                            new[]
                            {
                                new LabeledPoint(wsl, minIntensity),
                                new LabeledPoint(wsl, maxIntensity)
                            }, _graph3DSettings.WaveSuppressionLineColor, false);
                    chart.ViewState = state;
                    // The view is also reset when the restored Y range is NaN, for example when
                    // nothing was drawn before.
                    if (isRender || double.IsNaN(chart.ViewY.Range))
                        chart.ViewAll();
                }
            }
        }

        /// <summary>
        /// Stored in Channel.Tag to find the wrapper that plays each role on a chart.
        /// </summary>
        private enum ChannelType
        {
            Spectr,
            WaveChannel,
            WaveSuppressionChannel

        }

        /// <summary>
        /// Finds the first wrapper whose channel tag equals type. With force it creates and adds an
        /// empty tagged wrapper when none exists; without force it returns null, which
        /// CreatePDAChannelCanExecute relies on.
        /// </summary>
        private IChannelWrapper FindChannelWrapper(ICollection<ChannelWrapper> channelWrappers, ChannelType type,
            bool force = true)
        {
            ChannelWrapper channelWrapper = channelWrappers.FirstOrDefault(
                wrapper =>( ChannelType)wrapper.Channel.Tag == type);
            if (channelWrapper == null && force)
                channelWrappers.Add(channelWrapper = new ChannelWrapper(new Channel {Tag = type}));
            return channelWrapper;
        }

        /// <summary>
        /// Removes only the first wrapper with the given role.
        /// </summary>
        private void RemoveChannelWrapper(ICollection<ChannelWrapper> channelWrappers, ChannelType type)
        {
            ChannelWrapper channelWrapper = channelWrappers.FirstOrDefault(
                wrapper => (ChannelType) wrapper.Channel.Tag == type);
            if (channelWrapper != null)
                channelWrappers.Remove(channelWrapper);
        }

        /// <summary>
        /// Configures markers and axis bindings for the current mode; it does nothing without a
        /// channel.
        /// </summary>
        private void SetupView()
        {
            FixChannel3D channel = GetRenderChannel();
            if (channel == null)
                return;

            ChromatogramPlot peakPlot = _fixedWaveChart.Plot;
            ChromatogramPlot spectrPlot = _fixedTimeChart.Plot;
            switch (Mode3D)
            {
                // The normal view has no time markers and no suppression chromatogram, and the
                // color axis follows the fixed-time chart's Y axis.
                case Mode3D.NormalView:
                    peakPlot.TimeMarkers = null;
                    spectrPlot.TimeMarkers = null;
                    RemoveChannelWrapper(peakPlot.Channels, ChannelType.WaveSuppressionChannel);

                    Binding binding = new Binding("View") {Source = _fixedTimeChart.AxisY};
                    _fixedTimeColorAxis.SetBinding(ColorAxis.ViewYProperty, binding);
                    break;
                case Mode3D.Library:
                case Mode3D.PeakSuppression:
                    binding = new Binding("View") { Source = _spectrChart.AxisY };
                    _fixedTimeColorAxis.SetBinding(ColorAxis.ViewYProperty, binding);
                    // The suppression time is placed one third of the span in from the side
                    // opposite the marker. Example: start 0 and end 30 give delta 30; marker 20 is
                    // past 15, so the result is 10, while marker 5 gives 20.
                    double delta = channel.EndTime - channel.StartTime;
                    if (MarkerWaveTime > channel.StartTime + delta / 2)
                        WaveSuppressionTime = channel.StartTime + (1 * delta / 3);
                    else
                        WaveSuppressionTime = channel.StartTime + (2 * delta / 3);
                    spectrPlot.TimeMarkers = null;
                    // Two draggable markers: the first drives the isoplot's time marker and the
                    // second drives the suppression time.
                    peakPlot.TimeMarkers = new[]
                    {
                        new NumberAdapter(()=>MarkerWaveTime, a=>MarkerWaveTime = a),
                        new NumberAdapter(()=>WaveSuppressionTime, a=>WaveSuppressionTime = a)
                    };
                    break;
            }
        }

        /// <summary>
        /// The cross is centered in the current view on the GUI thread; for example, ViewX minimum
        /// 2 and range 10 give MarkerX 7. Setting the markers fires OnMarkerX and OnMarkerY.
        /// </summary>
        public void ShowCrossMarker()
        {
            GuiUtils.InvokeInGui(() =>
            {
                _graph.MarkerX = _graph.ViewX.Minimum + _graph.ViewX.Range / 2;
                _graph.MarkerY = _graph.ViewY.Minimum + _graph.ViewY.Range / 2;
            });
        }

        #endregion

        #region Propertys

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// For records, the fixed-wavelength chromatogram is redrawn synchronously and the isoplot
        /// view state saved before it is restored afterwards; otherwise only the isoplot is
        /// invalidated.
        /// </summary>
        public void Redraw(bool inRecord)
        {
            if (inRecord)
            {
                try
                {
                    var state = _graph.ViewState;
                    RedrawClassicChannelGraph(true, true);
                    _graph.ViewState = state;
                }
                catch (Exception e)
                {
                    StaticLog.Log(e, true);
                }
            }
            else
            {
                _graph.InvalidateVisual();
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Double-click resets the isoplot view to show all data.
        /// </summary>
        private void FixedWaveChartMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _graph.ViewAll();
        }

        /// <summary>
        /// Both commands are wired to the private Execute and CanExecute methods below, with icon
        /// keys and localized captions.
        /// </summary>
        private void CreateCommands()
        {
            CreatePDAChannel = Analytic31Command.CreateCommand(
                a => CreatePDAChannelExecute(),
                a => CreatePDAChannelCanExecute(), "AddChanelIcon",
                "AddChanelDisabledIcon", Properties.Resources.Graph3D_CreateCommands_Создать_канал);
            NormalizeColors = Analytic31Command.CreateCommand(
                a => NormalizeColorsExecute(),
                a => NormalizeColorsCanExecute(), "NormalizeIcon", "NormalizeDisabledIcon",
                Properties.Resources.Graph3D_CreateCommands_Нормализовать_цвета);
        }

        public IAnalytic31Command CreatePDAChannel { get; private set; }

        private void CreatePDAChannelExecute()
        {
            try
            {
                // In NormalView, NaN is passed as the suppression wavelength; the other modes use
                // the current suppression length.
                double waveSuppressionLength = Mode3D == Mode3D.NormalView ? double.NaN : _psd.WaveSuppressionLength;

                Channel channel = PDAWork.CreatePDAChannelEx(GetRenderChannel(), _psd.WaveLength, ChannelWidth,
                    waveSuppressionLength, SuppresionChannelWidth);

                // The new channel is handed to the view; errors are logged.
                IAnalytic31View view = DataContext as IAnalytic31View;
                if (view != null)
                    view.AppendChannel(channel);
            }
            catch (Exception e)
            {
                StaticLog.Log(e, false);
            }
        }

        /// <summary>
        /// Enabled only when the fixed-wavelength chart already has the chromatogram wrapper for
        /// the mode's role. force is false, so the query never creates one; every mode except
        /// NormalView looks for the suppression wrapper.
        /// </summary>
        private bool CreatePDAChannelCanExecute()
        {
            if (DataContext is IAnalytic31View)
                return FindChannelWrapper(_fixedWaveChart.Plot.Channels,
                    Mode3D == Mode3D.NormalView ? ChannelType.WaveChannel : ChannelType.WaveSuppressionChannel,
                    false) != null;
            return false;
        }


        public IAnalytic31Command NormalizeColors { get; private set; }

        /// <summary>
        /// Enabled only when the isoplot has scans with at least one value.
        /// </summary>
        private bool NormalizeColorsCanExecute()
        {
            Scans scans = _graph.Scans;
            if (scans == null)
                return false;
            IList<float> data = scans.Data;
            return data != null && data.Any();
        }

        private void NormalizeColorsExecute()
        {
            _graph.NormalizeColors();
        }

        #endregion

        #region ClarityPeak

        private void SelectedPeakBindChanged(object arg1, string arg2)
        {
        }

        /// <summary>
        /// A new multi-selection of peaks re-renders the clarity view; this only has an effect in
        /// Library mode.
        /// </summary>
        private void SelectedPeaksBindChanged(object arg1, string arg2)
        {
            RenderClarityPeak();
        }

        public PeakClarityWrapper PeakClarityWrapper
        {
            get { return (PeakClarityWrapper) GetValue(PeakClarityWrapperProperty); }
            set { SetValue(PeakClarityWrapperProperty, value); }
        }

        /// <summary>
        /// There is no equality check, so every converted marker move raises PropertyChanged.
        /// </summary>
        public double ClarityValue
        {
            get { return _clarityValue; }
            set
            {
                _clarityValue = value;
                OnPropertyChanged(ClarityValueStr);
            }
        }

        /// <summary>
        /// Library mode only. Peak and library spectra are rendered before the channel check, so
        /// they update even without a channel. A new wrapper and a new binding are created each
        /// time; with an invalid wrapper the plot stays empty.
        /// </summary>
        public void RenderClarityPeak()
        {
            if (Mode3D != Mode3D.Library)
                return;

            Peak peak = _selectedPeakBind.SelectedPeak;
            _borderPoints = null;

            RenderClarityPeakSpectr();
            RenderLibrarySpectr();

            FixChannel3D channel = GetRenderChannel();
            if (channel == null)
                return;

            PointsPlot plot = _peakClarityChart.Plot;
            plot.Clear();

            PeakClarityWrapper = new PeakClarityWrapper(peak, channel);

            Binding binding = new Binding(ClarityValueStr)
            {
                Source = this,
                Mode = BindingMode.OneWayToSource,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = TimeToClarityConveter.Instance,
                ConverterParameter = PeakClarityWrapper
            };
            plot.SetBinding(PointsPlot.MarkerXProperty, binding);
            if (!PeakClarityWrapper.IsValid)
                return;

            // The peak is drawn in red and the clarity curve in blue.
            plot.AddPolyline(PeakClarityWrapper.PeakPoints.Select(a => new LabeledPoint(a.X, a.Y)), Colors.Red, false);
            plot.AddPolyline(PeakClarityWrapper.ClarityPoints.Select(a => new LabeledPoint(a.X, a.Y)), Colors.Blue, false);

            // Both markers move to the peak apex time; setting the isoplot marker also fires
            // OnMarkerX.
            _peakClarityChart.Plot.MarkerX = peak.Points.Top.Time;
            _graph.MarkerX = peak.Points.Top.Time;
        }

        public Peak SelectedPeak
        {
            get { return _selectedPeakBind.SelectedPeak; }
        }

        /// <summary>
        /// The selected peak comes first, followed by the multi-selection. Example: with A selected
        /// and a selection of [B, A], A is drawn at index 0 and B at index 1, and the second A is
        /// skipped.
        /// </summary>
        private void RenderClarityPeakSpectr()
        {
            Peak peak = _selectedPeakBind.SelectedPeak;

            List<Peak> peaks = new List<Peak> {peak};
            if (_selectedPeaksBind.SelectedPeaks != null)
                peaks.AddRange(_selectedPeaksBind.SelectedPeaks);

            var plot = _fixedTimeChart.Plot;
            IsoPlot isoChart = _isoChart.Plot;
            // Only peak spectra (tag wrappers with a null Tag) are removed, so library spectra
            // survive.
            DeleteChannels(plot.Channels,a=>a is ChannelWrapperTag && ((ChannelWrapperTag)a).Tag == null);
            {
                int index = 0;
                foreach (Peak peak0 in peaks)
                {
                    if (peak0 == null)
                        continue;
                    if (peak0 == peak && index != 0)
                        continue;
                    // A peak without points ends the method, so the axis setup below is skipped
                    // too.
                    if (peak0.Points == null)
                        return;
                    double time = peak0.Points.Top.Time;
                    ChannelWrapperTag channelWrapper = new ChannelWrapperTag(new Channel());
                    channelWrapper.Color = _componentColorDic.GetColorByIndex(index++);
                    Channel tmpChannel = channelWrapper.Channel;
                    isoChart.Scans.TimeToChannel(time, tmpChannel);
                    channelWrapper.Name = peak0.Name + " " + tmpChannel.Name + " " + _isoChart.AxisX.Label;
                    // Each spectrum is inserted at its draw position, which keeps peak spectra
                    // ahead of the appended library spectra.
                    plot.Channels.Insert(index - 1, channelWrapper);
                }
            }
            _fixedTimeChart.AxisX.Label = _isoChart.AxisY.Label;
            // The wavelength view of the isoplot is copied inside BeginInit and EndInit, so the
            // minimum and the range are applied together.
            plot.ViewX.BeginInit(null);
            plot.ViewX.Minimum = isoChart.ViewY.Minimum;
            plot.ViewX.Range = isoChart.ViewY.Range;
            plot.ViewX.EndInit(null);
            plot.ViewAllY();
        }

        /// <summary>
        /// Removes every wrapper except peak spectra, including the normal-mode spectrum wrapper,
        /// which FindChannelWrapper recreates on demand. With no results it returns before ViewAll.
        /// </summary>
        private void RenderLibrarySpectr()
        {
            var plot = _fixedTimeChart.Plot;
            DeleteChannels(plot.Channels, a => !(a is ChannelWrapperTag) || ((ChannelWrapperTag)a).Tag != null);
            if (_foundResult == null)
                return;

            {
                int index = 0;
                foreach (var result in _foundResult)
                {
                    var peak = result.Peak;
                    Channel channel = new Channel
                    {
                        Name = peak.Name + " (" + result.Library.Name + ")"
                    };
                    // The library spectrum is mapped onto a channel's samples: the start is the
                    // first X, and the frequency is the count divided by the X span and by 60.
                    // Example: 101 points from 200 to 400 give 101 / 200 / 60, about 0.0084.
                    channel.Samples.StartTime = peak.SpectrX.First();
                    double tmp = (peak.SpectrX.Last() - channel.Samples.StartTime);
                    channel.Samples.Frequency = peak.SpectrX.Length / tmp / 60;
                    channel.Samples.Data = peak.SpectrY;
                    ChannelWrapperTag channelWrapper = new ChannelWrapperTag(channel)
                    {
                        Color = _libraryColorDic.GetColorByIndex(index++),
                        Tag=true
                    };
                    plot.Channels.Add(channelWrapper);
                }
            }
            plot.ViewAll();
        }

        private void FoundResultSelectionChanged(IEnumerable<DMDFoundResult> value)
        {
            // The selection is copied to an array; null clears the library spectra.
            _foundResult = value?.ToArray();
            RenderLibrarySpectr();
        }

        #endregion
    }
}

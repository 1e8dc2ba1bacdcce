/*
 * A WPF user control that shows a chromatogram's channels on an inner chart (_graph) and adds
 * captions, markers, commands and context menus around it. Data arrives through five bind objects
 * attached in UserControlDataContextChanged. Their events meet in BindChanged and
 * CollectionBindCollectionChanged, which call Render to rebuild one wrapper per channel. Render
 * saves the zoom before the rebuild and restores it afterwards. Keyboard, mouse and menu handlers
 * act on the chart's active channel or peak and on the bound chromatogram. View modes, opacity,
 * layout offsets and margins are registered in storage so they persist, and one static hidden
 * instance draws thumbnails.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.GraphsControls.Setup;
using Welnovel.Analytic31.UserControls.SpecialControls.Menu;
using Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;
using Welnovel.UI.Chart;
using Welnovel.UI.Chart.Helpers;
using Welnovel.Analytic31.UserControls.Properties;
using Binding = System.Windows.Data.Binding;
using Channel = Welnovel.Chromatogram.Model.Channel;
using Point = System.Windows.Point;

namespace Welnovel.Analytic31.UserControls.Controls.GraphsControls
{
    using Chromatogram = Welnovel.Chromatogram.Model.Chromatogram;
    using Utils = Welnovel.Analytic31.CommonClasses.Utils;
    using Gui = Welnovel.Analytic31.UserControls.Classes.Gui;

    /// <summary>
    /// Контрол графика хроматограммы.
    /// </summary>
    public partial class Graph : UserControl, IAnalytic31GraphControl, IMarker, IMarkerBase, IAnalyticRecordRedrawControl, IAnalytic31ViewControl, IAnalytic31UpdateControl, INotifyPropertyChanged, IWeakEventListener
    {
        #region Fields
        /// <summary>
        /// Zoom state saved from the channel setup dialog. Shift+double-click restores it, and it
        /// persists with the project as Base64.
        /// </summary>
        private byte[] _storedViewState;
        /// <summary>
        /// Thumbnail size in pixels. SavePreviewExecute and the public RenderAsBitmap overload pass
        /// it on, and it also becomes the Measure and Arrange size of the shared preview graph.
        /// </summary>
        private const int PreviewWidth = 160;
        private const int PreviewHeight = 40;

        /// <summary>
        /// One shared hidden Graph renders every thumbnail, so each render overwrites its settings.
        /// </summary>
        private static Graph _graphPreview;

        #region GroupFilter
        /// <summary>
        /// Created in the constructor only when peak captions are enabled. BindChanged subscribes
        /// it to each new chromatogram under the same setting check, so in any other case it stays
        /// null.
        /// </summary>
        private PeakGroupFilter _groupFilter;

        #endregion

        /// <summary>
        /// Backing field of IsSingleChannelView. While it is true, UpdateSingleChannelView narrows
        /// the chart to the channel that owns _activePeak and zooms to that peak.
        /// </summary>
        private bool _isSingleChannelView;
        /// <summary>
        /// Holds the last peak the chart reported through ActivePeakChanged. Render and the
        /// IsSingleChannelView setter can then reapply the single-channel zoom without a new peak
        /// event.
        /// </summary>
        private Peak _activePeak;

        #region View

        #region Constants

        /// <summary>
        /// Id given to _graph in the constructor and by SetMain(true). GraphActivePeakChanged
        /// allows Shift peak swapping only on a chart with this Id.
        /// </summary>
        public const string MainGraph = "Main";
        /// <summary>
        /// These suffixes are appended to Prefixs.Graph in the constructor to form the storage keys
        /// for the Chinese-view flag, the Mulder-view flag and the inactive-channel opacity.
        /// </summary>
        public const string IsChinaViewStr = "Graph.IsChinaView";
        public const string IsMulderViewStr = "Graph.IsMulderView";
        public const string AlphaChannelStr = "Graph.AlphaChannel";

        #endregion

        /// <summary>
        /// Set by Register once the Id-prefixed keys are stored. Later calls, including those from
        /// the Id setter, then return at once.
        /// </summary>
        private bool _isRegistered;
        private string _id;

        /// <summary>
        /// _asyncRuner runs RefreshCaption and _asyncRender runs AsyncRender. Both are built with
        /// the same 100 setting and Timeout, and event handlers only queue work on them instead of
        /// calling these methods directly.
        /// </summary>
        private readonly AsyncRuner _asyncRuner;
        private readonly AsyncRuner _asyncRender;
        /// <summary>
        /// A REC border placed at (5, 5) on the chart. BindChanged shows it only while the panel is
        /// recording and the view is synced with the active connection.
        /// </summary>
        private readonly Border _recIndicator;
        /// <summary>
        /// Zoom captured by InternalBeginUpdate and written back by InternalEndUpdate. It holds a
        /// single value, so a second begin before the matching end replaces the saved zoom.
        /// </summary>
        private byte[] _state;
        /// <summary>
        /// Separator passed to Utils.MakePath to build the nested peak property path that
        /// _peaksBind watches.
        /// </summary>
        private const string Delimiter = ".";
        /// <summary>
        /// When null, the ProjectSettings property falls back to the global project settings.
        /// RenderAsBitmap sets it on the shared preview from the caller's values.
        /// </summary>
        private ProjectSettings _projectSettings;
        private ProjectSettingsUI _projectSettingsUI;
        /// <summary>
        /// True between InternalBeginUpdate and InternalEndUpdate. The constructor's Active handler
        /// skips SelectFirstComponent while it is set, so rebuilding the channels does not pick a
        /// new active peak.
        /// </summary>
        private bool _isUpdated;

        #endregion

        #endregion

        #region SetupChannelView

        /// <summary>
        /// Runs once from the constructor, right after InitializeComponent. Each command's execute
        /// and can-execute lambdas read _graph or _chromatogramBind only when invoked. The key
        /// gestures are added to this control's InputBindings, so they fire only while focus is
        /// inside the control.
        /// </summary>
        private void CreateCommands()
        {
            // Ctrl+S and Ctrl+D are bound here. Ctrl+Delete is handled in _graph_PreviewKeyDown,
            // which deletes the active channel.
            SplitPeak =
                Analytic31CommadExtensions.SetKeyGesture(Analytic31Command.CreateCommand(a => _graph.SplitPeak(), a => _graph.CanSplitPeak(), "BreakPeakssIcon", "BreakPeaksDisabledIcon", Properties.Resources.Graph_CreateCommands_Разбить_пик), new KeyGesture(Key.S, ModifierKeys.Control), InputBindings);

            // Ctrl+D is bound the same way as Ctrl+S above: the gesture goes into InputBindings
            // and CanFlattenMergedPeaks on the chart decides whether it is enabled.
            LinePeak =
                Analytic31CommadExtensions.SetKeyGesture(Analytic31Command.CreateCommand(a => _graph.FlattenMergedPeaks(), a => _graph.CanFlattenMergedPeaks(), "LineBaseIcon", "LineBaseDisabledIcon", Properties.Resources.Graph_CreateCommands_Спрямить_базовую_линию), new KeyGesture(Key.D, ModifierKeys.Control), InputBindings);

            // The copy and reset commands pass a can-execute that always returns true, so they
            // stay enabled even when no chromatogram is bound.
            CopyToClipboard = Analytic31Command.CreateCommand(CopyToClipboardExecuted, a => true, "CopyIcon", "CopyIcon", Properties.Resources.Graph_CreateCommands_Копировать_изображение_в_буфер_обмена);
            ResetAddsPositions = Analytic31Command.CreateCommand(ResetAddsPositionsExecuted, a => true, Properties.Resources.Graph_CreateCommands_Вернуть_легенду);
            // Enabled only when both a view and a bound chromatogram exist, because
            // SavePreviewExecute hands the rendered bitmap to View and renders
            // _chromatogramBind.Chromatogram.
            SavePreview = Analytic31Command.CreateCommand(a => SavePreviewExecute(), a => View != null && _chromatogramBind.Chromatogram != null, Properties.Resources.Graph_CreateCommands_Сохранить_как_миниатюру);
            SetupChannelView = new Analytic31Command(SetupChannelViewExecute, SetupChannelViewCanExecute, Properties.Resources.Graph_CreateCommands_Настроить_каналы);
            // Each toggle command flips its own property. The third lambda reports the current
            // state, and each property setter calls Refresh on the same command so its icon and
            // text follow the value.
            SingleChannelView = Analytic31Command.CreateCommand(a => IsSingleChannelView = !IsSingleChannelView, a => true, () => IsSingleChannelView, "OnePeakShowIcon", "AllPeaksShowIcon", "", "", Properties.Resources.Graph_CreateCommands_Режим_одиночного_канала, Properties.Resources.Graph_CreateCommands_Обычный_вид);
            ChinaView = Analytic31Command.CreateCommand(a => IsChinaView = !IsChinaView, a => true, () => _graph.IsChinaView, "ScaleStateAIcon", "ScaleStateBIcon", "", "", Properties.Resources.Graph_CreateCommands_Классический_режим, Properties.Resources.Graph_CreateCommands_Общий_масштаб);
            MulderView = Analytic31Command.CreateCommand(a => IsMulderView = !IsMulderView, a => true, () => IsMulderView, "TransparentStateBIcon", "TransparentStateAIcon", "", "", Properties.Resources.Graph_CreateCommands_Классический_вид, Properties.Resources.Graph_CreateCommands_Экспериментальный_вид);

            // Stored as a Base64 string in project storage; the setter takes the value as a
            // string.
            Storage.ProjectStorage.Register(
                "StoredViewState",
                () => StoredViewState,
                a => StoredViewState = a as String, null);
        }

        public IAnalytic31Command ChinaView { get; private set; }

        public IAnalytic31Command MulderView { get; private set; }

        public IAnalytic31Command SingleChannelView { get; private set; }

        public IAnalytic31Command SetupChannelView { get; private set; }

        /// <summary>
        /// The setup dialog edits channel wrappers, and those exist only after a chromatogram has
        /// been bound and rendered.
        /// </summary>
        private bool SetupChannelViewCanExecute(object o)
        {
            return _chromatogramBind.Chromatogram != null;
        }

        private void SetupChannelViewExecute(object o)
        {

            var win = new ContentToolWindow
            {
                Title = Properties.Resources.Graph_SetupChannelViewExecute_Настройка_отображения_каналов,
                OkType = true
            };

            // ChannelViewSetup receives this control and the same _channelWrappers list instance
            // that Render fills, not a separate collection.
            var ui = new ChannelViewSetup(this, _channelWrappers);
            win.ContentToShow = ui;
            win.DataContext = DataContext;
            GuiUtils.SetupWindow(win, null, true);
            GuiUtils.RegisterInStorage(win, Storage.UniversalStorage, "SetupChannelViewWindow");

            // The view state is saved only when the dialog is confirmed; the setup UI is disposed
            // either way.
            if (GuiUtils.ShowDialog(win, true) == true)
            {
                // Saves the chart's zoom as it stands after the dialog closes with OK;
                // Shift+double-click on the chart later brings it back.
                _storedViewState = _graph.ViewState;
            }
            ui.Dispose();
        }
        public String StoredViewState
        {
            get
            {
                // Returns null when nothing is stored, so project storage holds no value rather
                // than an encoded empty array.
                return _storedViewState == null ? null : _storedViewState.SerializeToBase64String();
            }
            // A corrupt stored value is logged and treated as having no saved state, so loading a
            // project never throws here.
            set
            {
                try
                {
                    _storedViewState = String.IsNullOrEmpty(value) ? null : value.DeserializeFromBase64String<byte[]>();
                }
                catch (Exception ex)
                {
                    StaticLog.Log(ex, true);
                    _storedViewState = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Draws a fixed lime line from x 0.63 to 1 at y 19 in the first channel's Y scale. It is
        /// drawn only when at least one channel is shown.
        /// </summary>
        private void _graph_Render(DrawingContext context, ViewHelper x, ViewHelper y)
        {
            var last = _graph.Channels.FirstOrDefault();
            if (last == null)
                return;
            var view = last.ViewY;
            var pen = new Pen(Brushes.Lime, 3);
            context.DrawLine(pen,
                new Point(x.ValueToPoint(0.63, null), y.ValueToPoint(19, view)),
                new Point(x.ValueToPoint(1, null), y.ValueToPoint(19, view)));
        }

        #region Peaks
        public IAnalytic31Command SplitPeak { get; private set; }

        public IAnalytic31Command LinePeak { get; private set; }

        #endregion

        #region CopyToClipboard

        public IAnalytic31Command CopyToClipboard { get; private set; }

        private void CopyToClipboardExecuted(object obj)
        {
            UserControlClasses.CopyToClipboard(this, null);
        }
        #endregion

        #region ResetScale

        public IAnalytic31Command ResetAddsPositions { get; private set; }

        private void ResetAddsPositionsExecuted(object obj)
        {
            _graph.RestoreZChildren(true);
        }
        #endregion

        #region Preview

        public IAnalytic31Command SavePreview { get; private set; }

        private void SavePreviewExecute()
        {
            // Passes this control as the parent, so the thumbnail takes this control's current
            // zoom. The public overload passes null and keeps the preview's own autoscaled range.
            View.SaveAsPreview(RenderAsBitmap(PreviewWidth, PreviewHeight, _chromatogramBind.Chromatogram, ProjectSettings, ProjectSettingsUI, this));
        }

        /// <summary>
        /// Forwards to the chart's flag. It is set to true only when the shared preview instance is
        /// created.
        /// </summary>
        private bool IsPreview { get { return _graph.IsPreview; } set { _graph.IsPreview = value; } }

        public static Graph GraphPreview
        {
            get
            {
                // Created lazily on first access and then kept in a static field for the process.
                // As a WPF control it belongs to the thread that first creates it, so all
                // thumbnail rendering must happen on that thread.
                return _graphPreview ?? (_graphPreview = new Graph { IsPreview = true, BorderThickness = new Thickness(0), BorderBrush = Brushes.Transparent });
            }
        }

        /// <summary>
        /// Lays out the shared preview graph at the thumbnail size with axes and overlays hidden,
        /// then renders it to a System.Drawing bitmap. Measure and Arrange must run before
        /// rendering, because a graph not shown on screen has no layout.
        /// </summary>
        private System.Drawing.Bitmap RenderAsBitmap(int width, int height, Chromatogram chromatogram, ProjectSettings projectSettings, ProjectSettingsUI projectSettingsUI, Graph parentGraph)
        {
            if (chromatogram == null)
                return null;
            // Because the preview is shared, every call overwrites the settings, visibility and Id
            // left by the previous caller before it renders.
            var graph = GraphPreview;
            graph.ProjectSettings = projectSettings;
            graph.ProjectSettingsUI = projectSettingsUI;
            // SetMain(false) clears the chart Id, so the preview never performs Shift peak
            // swapping.
            graph.SetMain(false);
            var margin = new Size(width, height);
            graph.xAxis.Visibility = Visibility.Hidden;
            graph.yAxis.Visibility = Visibility.Hidden;
            graph.channelSelector.Visibility = Visibility.Hidden;
            graph.graphInfo.Visibility = Visibility.Hidden;
            UniversalStorage storage = Storage.UniversalStorage;
            // The auto-scale mode is read from a key built from a fixed prefix plus
            // "AutoScaleMode", with All as the default when nothing is stored.
            graph._graph.AutoScaleMode = storage.GetStoredValue("Analytic31Graph" + "AutoScaleMode", AutoScaleMode.All);
            graph.Measure(margin);
            graph.Arrange(new Rect(margin));

            // Render rebuilds the preview's channel wrappers from the given chromatogram through
            // the same path the visible graph uses.
            graph.Render(chromatogram);
            // When a parent graph is given, this instance's current zoom is copied onto the
            // preview, so the thumbnail matches the visible view.
            if (parentGraph != null)
                graph._graph.ViewState = _graph.ViewState;
            // A second layout pass applies the copied view state before the visual is captured.
            graph.UpdateLayout();
            // The visual is captured from the origin and then converted from a WPF bitmap into a
            // System.Drawing bitmap for the caller.
            return GuiUtils.ToBitmap(VisualExtension.RenderAsBitmap(graph, default(Point)));
        }

        public System.Drawing.Bitmap RenderAsBitmap(Chromatogram chromatogram, ProjectSettings projectSettings, ProjectSettingsUI projectSettingsUI)
        {
            return RenderAsBitmap(PreviewWidth, PreviewHeight, chromatogram, projectSettings, projectSettingsUI, null);
        }


        /// <summary>
        /// Scales an image to exactly width by height; the aspect ratio is not kept. TileFlipXY
        /// stops the edge pixels from blending with transparency when sampling.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Bitmap image, int width, int height)
        {
            // A new bitmap is returned and the caller owns it. For example, 320×80 to 160×40
            // halves both sides, while 160×80 to 160×40 squashes only the height.
            var destRect = new System.Drawing.Rectangle(0, 0, width, height);
            var destImage = new System.Drawing.Bitmap(width, height);

            // Copying the source DPI keeps the result from being rescaled by a DPI mismatch when
            // it is drawn later.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(destImage))
            {
                // SourceCopy writes source pixels, alpha included, over the destination instead of
                // blending them with the empty new bitmap.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        #endregion
        #region NoiseSubstraction
        /// <summary>
        /// Removing before adding keeps exactly one handler whether the mode is turned on
        /// repeatedly or off.
        /// </summary>
        public void SetNoiseSubstractionMode(bool flg)
        {
            // Removing with a new delegate instance works because delegates compare equal when
            // their target and method match.
            _graph.XRangeSelected -= new Action<double, double>(GraphXRangeSelected);
            if (flg)
                _graph.XRangeSelected += new Action<double, double>(GraphXRangeSelected);
        }

        /// <summary>
        /// A range selected with equal ends is reported as one marker; otherwise two markers are
        /// reported.
        /// </summary>
        private void GraphXRangeSelected(double arg1, double arg2)
        {
            // The setters do nothing, so the markers only report the selected values. For example,
            // a range from 2.0 to 2.0 gives one marker and 2.0 to 3.5 gives two.
            var l = new List<NumberAdapter>() { new NumberAdapter(() => arg1, _ => { }) };
            if (arg1 != arg2)
            {
                l.Add(new NumberAdapter(() => arg2, _ => { }));
            }
            CallOnMarker(new MarkerEventArgs(l));
        }

        #endregion
        #region View

        #region Constructor

        /// <summary>
        /// Group filter and caption setup are skipped when captions are disabled; other code checks
        /// the same setting before using _groupFilter.
        /// </summary>
        public Graph()
        {
            // InitializeComponent must run first, because every later step touches _graph,
            // graphInfo or channelSelector, which are created from the markup.
            InitializeComponent();
            CreateCommands();
            if (!UserControlSettings.Settings.PeakCaptionOff)
            {
                InitGroupFilter();
                InitPeakCaption();
            }
            // Both runners are created before the event subscriptions below, which can queue work
            // on them.
            _asyncRuner = new AsyncRuner(RefreshCaption, false, 100) { Timeout = 100 };
            _asyncRender = new AsyncRuner(AsyncRender, false, 100) { Timeout = 100 };
            // A weak listener on the "Mult" property of Gui triggers a caption refresh through
            // _asyncRuner.
            PropertyChangedEventManager.AddListener(UserControlClasses.Gui, this, "Mult");
            _graph.Id = MainGraph;
            _graph.ActivePeakChanged += GraphActivePeakChanged;
            // Four binds share BindChanged, which tells them apart by the path string. The peaks
            // bind has its own collection and property handlers.
            _chromatogramBind.Changed += BindChanged;
            _peaksBind.CollectionChanged += CollectionBindCollectionChanged;
            _peaksBind.PropChanged += PeaksBindPropChanged;
            _panelBind.Changed += BindChanged;
            _viewBind.Changed += BindChanged;
            _nistDataBind.Changed += BindChanged;
            _nistDataBind.TranglesChanged += _nistDataBind_TranglesChanged;

            // The REC indicator starts hidden and is placed as a child of the chart, so it
            // overlays the plot area at a fixed offset.
            _recIndicator = GuiUtils.CreateRecIndicator();
            _recIndicator.Visibility = Visibility.Hidden;
            Canvas.SetLeft(_recIndicator, 5);
            Canvas.SetTop(_recIndicator, 5);
            _graph.Children.Add(_recIndicator);
            var channels = _graph.Channels;

            // When the chart's active channel changes, the Mulder-view first peak is selected
            // (unless a rebuild is in progress) and ActiveChannel change notification is raised
            // for bindings.
            if (channels != null)
                ((System.ComponentModel.INotifyPropertyChanged)channels).PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName != "Active")
                        return;
                    if (!_isUpdated)
                        SelectFirstComponent();
                    OnPropertyChanged(ActiveChannelProp);
                };
            // Registration is deferred to Initialized, so an Id set in markup is already in place
            // when the keys are built.
            Initialized += GraphInitialized;
            _graph.RangeChanged += OnRangeChanged;

            // DependencyPropertyDescriptor.AddValueChanged keeps a strong reference to _graph and
            // this control until it is removed.
            DependencyPropertyDescriptor.FromProperty(ChromatogramPlot.MousePositionProperty, typeof(ChromatogramPlot)).AddValueChanged(_graph, MousePositionChanged);
            DependencyPropertyDescriptor.FromProperty(ChromatogramPlot.TimeMarkersProperty, typeof(ChromatogramPlot)).AddValueChanged(_graph, MarkerChanged);
            // Unlike Register's keys, these three keys carry no Id, so every instance registers
            // under the same storage names.
            Storage.UniversalStorage.Register(Prefixs.Graph + IsChinaViewStr, () => IsChinaView, a => IsChinaView = (bool)a, null);
            Storage.UniversalStorage.Register(Prefixs.Graph + IsMulderViewStr, () => IsMulderView, a => IsMulderView = (bool)a, null);
            Storage.UniversalStorage.Register(Prefixs.Graph + AlphaChannelStr, () => AlphaChannel, a => AlphaChannel = (double)a, null);
            InitMSDPart();
            // Applies the initial Mulder-view state to the chart, so inactive channels start at
            // 0.3 opacity with tooltips on.
            RefreshAlpha();
        }

        private void SelectFirstComponent()
        {
            // The as-cast yields null for an active item that is not a ChannelWrapperEx, and the
            // overload then returns without changing the peak.
            SelectFirstComponent(_graph.Channels.Active as ChannelWrapperEx);
        }

        /// <summary>
        /// Shift with a new active peak swaps the two peaks in the view. This happens only on the
        /// main graph, and only while it has keyboard focus.
        /// </summary>
        private void GraphActivePeakChanged(object sender, Peak oldPeak, Peak newPeak)
        {
            var analytic31View = View;
            // SetActivePeak runs on every graph before the main-graph checks, so the
            // single-channel zoom follows the peak even where swapping is not allowed.
            SetActivePeak(newPeak);
            if (_graph.Id != MainGraph || analytic31View == null || !_graph.IsKeyboardFocusWithin)
                return;
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                analytic31View.SwapPeaks(oldPeak, newPeak);
            }
        }

        #endregion

        #region Marker

        public bool IsSpectrMarker
        {
            // Forwards to the chart's live time-marker flag.
            get { return _graph.IsLivelyTimeMarker; }
            set { _graph.IsLivelyTimeMarker = value; }
        }

        #endregion

        #region AdditionCommands

        public Func<IEnumerable<object>> AdditionCommands { get; set; }

        #endregion

        public void SetCanEditDelegate(Func<String, bool> canEditDelegate)
        {
            // Removing before adding keeps a single subscription when the same delegate is passed
            // more than once.
            _graph.CanEdit -= canEditDelegate;
            _graph.CanEdit += canEditDelegate;
        }

        public IEnumerable<object> GetAdditionCommands()
        {
            var additionCommands = AdditionCommands;
            // Both a missing delegate and a delegate that returns null give an empty list.
            return additionCommands == null ? Enumerable.Empty<object>() : (additionCommands() ?? Enumerable.Empty<object>());
        }

        /// <summary>
        /// Признак колоризации графика по первому каналу.
        /// </summary>
        public bool IsTagColor { get; set; }

        /// <summary>
        /// Признак отключения надписей над пиками.
        /// </summary>
        public bool DisablePeakCaption { get; set; }

        private void MousePositionChanged(object sender, EventArgs e)
        {
            // Invariant culture and G5 give five significant digits with a dot separator, e.g.
            // 12.3456789 becomes "X=12.346".
            graphInfo.MousePosition =
                String.Format(System.Globalization.CultureInfo.InvariantCulture,
                              "X={0:G5} Y={1:G5}",
                              _graph.MousePosition.X, _graph.MousePosition.Y);
        }

        /// <summary>
        /// An asterisk marks an axis that is in view-all mode with a non-zero margin, meaning the
        /// range shown includes padding.
        /// </summary>
        private void OnRangeChanged()
        {
            // For example, with view-all on X and MarginX 0.05, the info text reads "∆X*=…", while
            // Y without margin reads "∆Y=…".
            var mx = _graph.IsViewAllX && _graph.MarginX != 0 ? "*" : String.Empty;
            var my = _graph.IsViewAllY && _graph.MarginY != 0 ? "*" : String.Empty;
            graphInfo.Range =
                String.Format(System.Globalization.CultureInfo.InvariantCulture,
                              "∆X{2}={0:G5} ∆Y{3}={1:G5}",
                              _graph.RangeX, _graph.RangeY, mx, my);
        }

        private void GraphInitialized(object sender, EventArgs e)
        {
            // The handler unsubscribes itself, so registration is attempted only on the first
            // Initialized event.
            Initialized -= GraphInitialized;
            Register();
        }

        /// <summary>
        /// Storage keys are prefixed with Id, so registration waits for a non-empty Id and happens
        /// once. Setting Id later does not re-register under the new Id.
        /// </summary>
        private void Register()
        {
            if (_isRegistered)
                return;
            var id = Id;
            if (String.IsNullOrEmpty(id))
                return;
            _isRegistered = true;
            UniversalStorage storage = Storage.UniversalStorage;

            // Each key pairs a getter with a setter that casts the stored object back to double or
            // AutoScaleMode.
            storage.Register(
                id + "GraphInfoTop",
                () => Canvas.GetTop(graphInfo),
                a => Canvas.SetTop(graphInfo, (double)a), null);

            storage.Register(
                id + "GraphInfoLeft",
                () => Canvas.GetLeft(graphInfo),
                a => Canvas.SetLeft(graphInfo, (double)a), null);

            storage.Register(
                id + "MarginX",
                () => _graph.MarginX,
                a => _graph.MarginX = (double)a, null);

            storage.Register(
                id + "MarginY",
                () => _graph.MarginY,
                a => _graph.MarginY = (double)a, null);

            storage.Register(
                id + "AutoScaleMode",
                () => _graph.AutoScaleMode,
                a => _graph.AutoScaleMode = (AutoScaleMode)a, null);

            storage.Register(
                id + "ChannelSelectorTop",
                () => Canvas.GetTop(channelSelector),
                a => Canvas.SetTop(channelSelector, (double)a), null);

            storage.Register(
                id + "ChannelSelectorRight",
                () => Canvas.GetRight(channelSelector),
                a => Canvas.SetRight(channelSelector, (double)a), null);
        }

        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // graphInfo receives the new Id before Register runs. Register reads Id through
                // this property, so _id must be assigned first.
                graphInfo.SetId(_id);
                Register();
            }
        }
        #endregion

        #region Bind

        /// <summary>
        /// These binds are attached to DataContext in UserControlDataContextChanged. The
        /// constructor subscribes to their events, so they must exist before the constructor body
        /// runs.
        /// </summary>
        private readonly ChromatogramBind _chromatogramBind = new ChromatogramBind();
        private readonly PeaksBindEx _peaksBind = new PeaksBindEx();
        private readonly PanelBind _panelBind = new PanelBind();
        private readonly NISTDataBind _nistDataBind = new NISTDataBind();
        private readonly ViewBind _viewBind = new ViewBind();

        /// <summary>
        /// The binds report dotted paths. A chromatogram change rebinds the peak watchers and
        /// re-renders; record-state paths only toggle the REC indicator.
        /// </summary>
        private void BindChanged(object obj, string path)
        {
            if (path == "Chromatogram")
            {
                var chromat = _chromatogramBind.Chromatogram;
                if (chromat != null)
                {
                    // _groupFilter exists only under this same setting, so the check prevents a
                    // call on null.
                    if (!UserControlSettings.Settings.PeakCaptionOff)
                        _groupFilter.Subscribe(chromat);
                    // The watched peak properties include the nested Points.Top.Time, so a moved
                    // apex also raises changes.
                    _peaksBind.Bind(chromat,
                        "Name", "Points", "Group", Utils.MakePath(Delimiter, "Points", "Top", "Time"));
                }
                // Render also runs when chromat is null, which clears all channels from the chart.
                Render(chromat);
                return;
            }
            if (path == "InRecord" || path == "ActiveConnection.InRecord" || path == "IsSyncWithActiveConnection")
            {
                // Both conditions must hold: recording on the bound panel and the view synced with
                // the active connection.
                _recIndicator.Visibility = _panelBind.InRecord && _viewBind.IsSyncWithActiveConnection ? Visibility.Visible : Visibility.Collapsed;
                return;
            }
            if (path == "MSDSearchResultFiltered")
            {
                Render(_nistDataBind.MSDSearchResult, false);
            }
        }

        private void _nistDataBind_TranglesChanged()
        {
            Render(_nistDataBind.MSDSearchResult, false);
        }

        /// <summary>
        /// Looks only at the first changed item: true if it is a Peak, false if the list is empty.
        /// </summary>
        public Boolean IsPeakChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e == null)
                return false;
            // Add events carry NewItems and Remove events carry OldItems. A Reset carries neither,
            // so it returns false.
            var items = e.NewItems ?? e.OldItems;
            if (items == null)
                return false;
            // For example, NewItems of [peak, channel] give true and [channel, peak] give false;
            // an empty list gives the default false.
            return items.Cast<Object>().Select(item => item is Peak).FirstOrDefault();
        }

        /// <summary>
        /// A peak added or removed only needs its captions refreshed. Any other change triggers a
        /// debounced full re-render.
        /// </summary>
        private void CollectionBindCollectionChanged(object sender, EventArgs e)
        {
            // e is typed EventArgs. The as-cast yields null for any other type, which
            // IsPeakChanged treats as a non-peak change.
            var isChanged = IsPeakChanged(e as NotifyCollectionChangedEventArgs);
            if (isChanged)
                ShowPeaksCaption();
            else
                _asyncRender.AsyncExecute(_chromatogramBind.Chromatogram);
        }

        #endregion

        #region RenderChannel

        /// <summary>
        /// Wraps one channel in a new chromatogram so the usual render path can show it.
        /// </summary>
        public void RenderChannel(Channel channel)
        {
            // The temporary chromatogram is not bound, so actions that read _chromatogramBind,
            // such as paste and delete, still use the bound one.
            var chromatogram = new Chromatogram();
            chromatogram.Channels.Add(channel);
            Render(chromatogram);
        }

        #endregion

        #region ViewMethods

        public ProjectSettings ProjectSettings
        {
            // Falls back to the global project settings when none was assigned; the UI settings
            // below fall back the same way.
            get { return _projectSettings ?? Analytic31.CommonClasses.Storage.ProjectSettings; }
            set { _projectSettings = value; }
        }

        public ProjectSettingsUI ProjectSettingsUI
        {
            get { return _projectSettingsUI ?? StorageUI.ProjectSettings; }
            set { _projectSettingsUI = value; }
        }

        /// <summary>
        /// When true, UserControlDataContextChanged ignores DataContext. The context menu then
        /// leaves out caption, channel, status, additional and setup entries, keeping only the
        /// chart commands.
        /// </summary>
        public bool ManualRender { get; set; }

        public bool DisablePeaks { get; set; }

        /// <summary>
        /// Builds a 25 Hz channel of random values between 0 and 1000 with count samples.
        /// </summary>
        private Channel GenerateChannel(int count)
        {
            // Samples are evenly spaced at 25 per second, e.g. count 250 covers 10 seconds, and
            // each run gives different random data.
            var channel = new Channel { Name = "Mulder" };
            channel.Samples.Frequency = 25;
            var data = new double[count];
            var random = new Random();

            for (int i = 0; i < count; i++)
                data[i] = random.NextDouble() * 1000;
            channel.Samples.Data = data;
            return channel;
        }

        /// <summary>
        /// Rebuilds every channel wrapper. Integrable channels come first, then by name, with
        /// numbers 1..n in that order. Hidden channels still get a wrapper so they can be shown
        /// later. Zoom is saved before and restored after, and exceptions are logged, not thrown.
        /// </summary>
        public void Render(Chromatogram chromatogram)
        {
            // Must pair with InternalEndUpdate in the finally, which restores the zoom saved here.
            InternalBeginUpdate();

            try
            {
                // Old wrappers are disposed before the list and the chart are cleared, because
                // every wrapper is rebuilt below.
                foreach (var wr in _channelWrappers)
                    wr.Dispose();
                _channelWrappers.Clear();
                _graph.Channels.Clear();
                // Returning inside try still runs the finally, so a null chromatogram clears the
                // chart and restores zoom.
                if (chromatogram == null)
                    return;
                Int32 number = 1;
                // OrderBy on !IsIntegrable puts false keys first, so integrable channels lead. For
                // example, B (integrable), A (not) and C (integrable) get numbers B=1, C=2, A=3.
                foreach (var channel in chromatogram.Channels.OrderBy(a => !a.IsIntegrable).ThenBy(a => a.Name))
                {
                    var wrapper = new ChannelWrapperEx(channel, ProjectSettingsUI)
                    {
                        Number = number++
                    };

                    if (IsTagColor)
                    {
                        // In tag mode the trace colour comes from channel.Tag; black is used when
                        // Tag is not a Color.
                        var color = channel.Tag is Color ? (Color)channel.Tag : Colors.Black;
                        wrapper.SetupTempColor(color);
                    }
                    // An empty property name makes the weak listener receive every property change
                    // of the wrapper in ReceiveWeakEvent.
                    PropertyChangedEventManager.AddListener(wrapper, this, String.Empty);
                    _channelWrappers.Add(wrapper);
                    if (wrapper.IsVisible)
                        _graph.InsertChannel(-1, wrapper);
                }
                // Captions and the single-channel zoom run after every wrapper is in place, so
                // they see the full channel set.
                ShowPeaksCaption();
                UpdateSingleChannelView();
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            finally
            {
                InternalEndUpdate();
            }
        }

        /// <summary>
        /// A ViewState that fails to read leaves _state at its previous value, which is then
        /// restored.
        /// </summary>
        private void InternalBeginUpdate()
        {
            try
            {
                // If reading ViewState throws, _isUpdated stays false, and the Active handler may
                // then select a peak during the rebuild.
                _state = _graph.ViewState;
                _isUpdated = true;
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        private void InternalEndUpdate()
        {

            RestoreZoom(_state);
            // Cleared after the zoom is restored, so SelectFirstComponent stays blocked while the
            // view is being put back.
            _isUpdated = false;
        }

        private void RestoreZoom(byte[] view)
        {
            try
            {
                if (Welnovel.Analytic31.CommonClasses.Common.IsNull(view))
                    return;
                // A state the chart cannot apply is logged and the current view is kept.
                _graph.ViewState = view;
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// During recording the zoom is read before invalidation and written back after, so the
        /// view does not jump.
        /// </summary>
        public void Redraw(bool inRecord)
        {
            if (inRecord)
            {
                try
                {
                    var state = _graph.ViewState;
                    _graph.InvalidateVisual();
                    _graph.ViewState = state;
                }
                catch (Exception ex)
                {
                    Log(ex);
                }
            }
            else
            {
                _graph.InvalidateVisual();
            }
        }

        public double MaxX
        {
            // These four read the chart's current visible range, not the data's extent.
            get { return _graph.ViewX.Maximum; }
        }

        public double MaxY
        {
            get { return _graph.ViewY.Maximum; }
        }

        public double MinX
        {
            get { return _graph.ViewX.Minimum; }
        }

        public double MinY
        {
            get { return _graph.ViewY.Minimum; }
        }

        public Channel ActiveChannel
        {
            get
            {
                var active = _graph.Channels.Active;
                // Every item in the chart's channel list is expected to be an IChannelWrapper; the
                // cast exposes the channel it wraps.
                return active == null ? null : ((IChannelWrapper)active).Channel;
            }
            // Selecting a hidden channel makes it visible first; a channel with no wrapper is
            // ignored.
            set
            {
                // Matches by channel reference among all wrappers, hidden ones included.
                var wrapper = _channelWrappers.FirstOrDefault(a => ((IChannelWrapper)a).Channel == value);
                if (wrapper != null)
                {
                    // Setting IsVisible raises the change that ReceiveWeakEvent uses to insert the
                    // wrapper into the chart before it becomes active.
                    wrapper.IsVisible = true;
                    _graph.Channels.Active = wrapper;
                }
            }
        }

        public IEnumerable<Channel> VisibleChannels
        {
            get
            {
                // Lazily evaluated and limited to channels currently on the chart, so hidden
                // channels are left out and later visibility changes show up on the next
                // enumeration.
                return (from wr in _graph.Channels select ((IChannelWrapper)wr).Channel);
            }
        }

        public IAnalytic31View View { get; set; }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Ignored while ManualRender is set, or when DataContext becomes null, so the existing
        /// bindings stay in place. The chromatogram bind is set last, so its render sees the other
        /// binds already in place.
        /// </summary>
        private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ManualRender)
                return;
            if (DataContext == null)
                return;
            var view = DataContext as IAnalytic31View;
            // View is replaced even when DataContext is not a view, in which case it becomes null
            // and SavePreview turns disabled.
            View = view;
            if (view != null)
                BindingOperations.SetBinding(_graph, ChromatogramPlot.ActivePeakProperty,
                    new Binding("SelectedPeak")
                    {
                        Source = view,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
            _nistDataBind.Bind(DataContext);
            _panelBind.Bind(DataContext);
            _viewBind.Bind(DataContext);
            _chromatogramBind.Bind(DataContext);
        }

        #endregion

        #region Misc

        private void Log(Exception ex)
        {
            StaticLog.LogObject(this, ex, false);
        }

        public IEnumerable<INumberAdapter> Marker
        {
            get { return _graph.TimeMarkers; }
            set
            {
                // After the markers are replaced, the chart scrolls so they come into view.
                _graph.TimeMarkers = value;
                _graph.ScrollTimeMarkersIntoView();
            }
        }

        /// <summary>
        /// Weak-event entry point. The Gui and PeakCaption events go through _asyncRuner; a
        /// ShowTriangleCaption change passes true so the triangle labels are rebuilt too.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (sender is Gui)
            {
                // Gui changes only refresh peak captions, because a null argument selects that
                // branch in RefreshCaption.
                _asyncRuner.AsyncExecute(null);
                return true;
            }
            if (sender is PeakCaption)
            {
                // Queues true only for ShowTriangleCaption, so RefreshCaption rebuilds the
                // triangle labels; any other property name queues false.
                _asyncRuner.AsyncExecute(((PropertyChangedEventArgs)e).PropertyName == "ShowTriangleCaption");
                return true;
            }
            var wrapper = sender as ChannelWrapperEx;
            var args = e as PropertyChangedEventArgs;
            // Returning false tells the weak-event manager that the event was not handled here.
            if (wrapper == null || args == null)
                return false;
            if (args.PropertyName == "IsVisible")
            {

                // Re-inserts the wrapper before the first shown channel with a higher Number,
                // keeping the render order; e.g. Number 3 among shown 1, 2 and 5 goes at index 2.
                if (wrapper.IsVisible)
                {
                    // Already on the chart, so a repeated IsVisible notification does not insert a
                    // duplicate.
                    if (_graph.Channels.Contains(wrapper))
                        return true;
                    var index = 0;
                    var number = wrapper.Number;
                    foreach (var c in _graph.Channels)
                    {
                        // Items that are not ChannelWrapperEx are skipped and do not advance the
                        // index.
                        var cw = c as ChannelWrapperEx;
                        if (cw != null)
                        {
                            if (cw.Number > number)
                                break;
                            index++;
                        }
                    }
                    _graph.InsertChannel(index, wrapper);
                }
                else
                {
                    // Hiding removes the wrapper from the chart but keeps it in _channelWrappers,
                    // so it can be shown again with its number.
                    _graph.Channels.Remove(wrapper);
                }
                return true;
            }
            // A Color change also refreshes the peak captions, and any change other than
            // visibility ends in a plain redraw without zoom handling.
            if (args.PropertyName == "Color")
                ShowPeaksCaption();
            Redraw(false);
            return true;
        }

        private void AsyncRender(object value)
        {
            // The runner's callback marshals Render onto the GUI thread via GuiUtils, since it
            // updates the chart's channel list.
            GuiUtils.InvokeInGui(() => Render(value as Chromatogram));
        }

        /// <summary>
        /// Null or false means the peak captions only; true rebuilds the triangle labels with
        /// force.
        /// </summary>
        private void RefreshCaption(object value)
        {
            if (value == null || (bool)value == false)
            {
                // Captions are refreshed on the GUI thread through GuiUtils.Invoke. The true
                // branch instead calls Render with force set.
                GuiUtils.Invoke(ShowPeaksCaption);
                return;
            }
            GuiUtils.Invoke(() => Render(_nistDataBind.MSDSearchResult, true));
        }

        #endregion

        #region Menus

        private void GraphPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Right)
                return;
            var source = e.OriginalSource;
            // Assignment in the condition: the menu opens only for a right click on the plot
            // itself, not on its child overlays, and the event is then marked handled.
            if (e.Handled = source == sender)
            {
                // The menu is rebuilt on each right click, so checked states and channel lists
                // match the current state.
                var menu = UserControlClasses.CreateContextMenu();
                if (!ManualRender)
                {
                    menu.Items.Add(CreatePeakCaptionMenu());
                    CreateTriangleCaptionMenu(menu);
                    // The item shows the chart's current ghost-mode state as its check mark.
                    var showAllItem = new MenuItem { Header = Properties.Resources.Graph_GraphPreviewMouseUp_Показать_все_компоненты, IsCheckable = true, IsChecked = _graph.IsGhostMode };
                    showAllItem.Click += delegate
                    {
                        _graph.IsGhostMode = !_graph.IsGhostMode;
                        ShowPeaksCaption();
                        // Ghost mode changes which points are drawn, so a view-all axis is
                        // rescaled.
                        if (_graph.IsViewAllX || _graph.IsViewAllY)
                            _graph.ViewAll();
                    };
                    menu.Items.Add(showAllItem);
                }
                var commands = new MenuItem { Header = Properties.Resources.Graph_GraphPreviewMouseUp_График };
                menu.Items.Add(commands);
                // Chart commands come from Create, which ties each ChartCommands entry to _graph
                // as its target.
                UserControlClasses.CreateMenuItems(commands.Items, CopyToClipboard, SavePreview, Create(ChartCommands.ViewAll), Create(ChartCommands.ViewAllX), Create(ChartCommands.ViewAllY), Create(ChartCommands.ViewAllStacked), Create(ChartCommands.ViewEqY), Create(ChartCommands.ZoomEqY), new Separator(), Create(ChartCommands.MoveLeft), Create(ChartCommands.MoveRight), Create(ChartCommands.MoveUp), Create(ChartCommands.MoveDown), new Separator(), ResetAddsPositions);
                if (!ManualRender)
                {
                    var channelMenu = CreateChannelMenu();
                    // Tracks whether a separator already precedes the channel group, so the status
                    // group does not add a second one.
                    var addSeparator = false;
                    if (channelMenu != null)
                    {
                        menu.Items.Add(new Separator());
                        addSeparator = true;
                        foreach (var item in channelMenu)
                            menu.Items.Add(item);
                    }
                    channelMenu = CreateStatusMenu();
                    if (channelMenu != null)
                    {
                        if (!addSeparator)
                            menu.Items.Add(new Separator());
                        foreach (var item in channelMenu)
                            menu.Items.Add(item);
                    }
                    var additionCommands = GetAdditionCommands().ToList();
                    if (additionCommands.Any())
                    {
                        // The leading separator divides the extra commands from the entries above.
                        additionCommands.Insert(0, new Separator());
                        UserControlClasses.CreateContextMenu(menu, additionCommands.ToArray());
                    }
                    // The autoscale, mode and setup items are added only on the graph whose Id
                    // equals Prefixs.Graph.
                    if (Id == Prefixs.Graph)
                    {
                        menu.Items.Add(CreateAutoScaleMenu());
                        menu.Items.Add(CreateModeMenu());
                        var setupChanel = Analytic31Commands.GetCommand(Analytic31CommandType.GraphAndChannelSetup);
                        if (setupChanel != null)
                        {
                            menu.Items.Add(new Separator());
                            UserControlClasses.CreateContextMenu(menu, SetupChannelView);
                            UserControlClasses.CreateContextMenu(menu, new CommandWithParam(setupChanel, SettingsIds.Graph, Properties.Resources.Graph_GraphPreviewMouseUp_Настройка_графика));
                        }
                    }
                }
                _graph.ContextMenu = menu;
                // The menu is attached to the chart and opened directly, because the right click
                // was marked handled.
                menu.IsOpen = true;
            }
        }

        private MenuItem CreateAutoScaleMenu()
        {
            var menu = new MenuItem { Header = Properties.Resources.GraphSetup_Автомасштаб };
            // One item per AutoScaleMode value, and the chart's current mode is shown checked.
            var modes = Enum.GetValues(typeof(AutoScaleMode)).Cast<AutoScaleMode>().ToArray();
            var items = new List<MenuItem>();
            foreach (var mode in modes)
            {
                var autoMode = mode;
                var item = new MenuItem { Header = autoMode.ConvertToString(), IsChecked = _graph.AutoScaleMode == autoMode };
                item.Click += delegate
                {
                    // autoMode is captured per item, so each click applies the mode of that item.
                    _graph.AutoScaleMode = autoMode;
                }; items.Add(item);
            }
            UserControlClasses.CreateMenuItems(menu.Items, items.ToArray());
            return menu;
        }

        private MenuItem CreateModeMenu()
        {
            var menu = new MenuItem { Header = Properties.Resources.GraphSetup_Режим_работы };
            var item = new MenuItem { Header = Properties.Resources.GraphSetup_Общий_масштаб, IsChecked = IsChinaView };
            // The items are created per menu build, so their check marks reflect the state when
            // the menu opened.
            item.Click += delegate { IsChinaView = !IsChinaView; };

            menu.Items.Add(item);
            item = new MenuItem { Header = Properties.Resources.GraphSetup_Расширенный_режим, IsChecked = IsMulderView };
            item.Click += delegate { IsMulderView = !IsMulderView; };

            menu.Items.Add(item);
            return menu;
        }

        private MenuEx Create(ICommand command)
        {
            return new MenuEx(command, _graph);
        }

        private List<Object> CreateStatusMenu()
        {
            // The status entries are built from graphInfo's items and routed to its MenuItemClick
            // handler.
            var statu = MenuHelper.CreateMenuItems(graphInfo.Items, graphInfo.MenuItemClick);

            var statuMenu = new MenuItem { Header = Properties.Resources.Graph_CreateStatusMenu_Статус };
            var result = new List<Object> { statuMenu };
            foreach (var item in statu)
                statuMenu.Items.Add(item);

            return result;
        }

        private List<Object> CreateChannelMenu()
        {
            var wrappers = _channelWrappers;
            if (wrappers == null)
                return null;

            var visibles = new List<ChannelWrapperEx>();
            var hides = new List<ChannelWrapperEx>();
            // Sorted with integrable channels first, matching the render order, so
            // CreateHideShowMenuItems can put a separator at the group boundary.
            foreach (var wrapper in wrappers.OrderByDescending(a => ((IChannelWrapper)a).Channel.IsIntegrable).ThenBy(a => a.Name))
            {
                if (wrapper.IsVisible)
                    visibles.Add(wrapper);
                else
                    hides.Add(wrapper);
            }
            var result = new List<Object>();
            CreateCopyPasteMenu(result);
            // Hidden wrappers get "show" items and visible ones get "hide" items. Both only set
            // IsVisible, and ReceiveWeakEvent updates the chart.
            CreateHideShowMenuItems(result, hides, Properties.Resources.Graph_CreateChannelMenu_Показать, a => { a.IsVisible = true; });
            CreateHideShowMenuItems(result, visibles, Properties.Resources.Graph_CreateChannelMenu_Скрыть, a => { a.IsVisible = false; });

            return result;

        }

        private void CreateCopyPasteMenu(IList<Object> list)
        {
            var chrom = _chromatogramBind.Chromatogram;
            // Without a bound chromatogram no copy, paste or delete entries are added, even when a
            // channel is shown.
            if (chrom == null) return;

            var channelWrapper = _graph.Channels.Active;
            MenuItem item;
            bool hasItems = false;
            if (channelWrapper != null)
            {
                var channel = ((IChannelWrapper)channelWrapper).Channel;
                // Permanent channels cannot be deleted; copy is still offered.
                if (!channel.IsPermanent)
                {
                    item = new MenuItem { Header = String.Format(Properties.Resources.Graph_CreateCopyPasteMenu_Удалить__0_, channel.Name) };
                    // Removes the channel from the bound chromatogram captured when the menu was
                    // built, not from the chart directly.
                    item.Click += delegate { chrom.Channels.Remove(channel); };
                    list.Add(item);
                }
                item = new MenuItem { Header = String.Format(Properties.Resources.Graph_CreateCopyPasteMenu_Копировать__0_, channel.Name) };
                item.Click += delegate { ClipboardChannelUtils.CopyChannels(new[] { channel }); };
                list.Add(item);
                hasItems = true;
            }

            // Paste is offered only when the clipboard holds something ClipboardChannelUtils can
            // paste into the chromatogram.
            if (ClipboardChannelUtils.CanPasteChannels())
            {
                item = new MenuItem { Header = Properties.Resources.Graph_CreateCopyPasteMenu_Вставить };
                item.Click += delegate { ClipboardChannelUtils.PasteChannels(chrom); };
                list.Add(item);
                hasItems = true;
            }
            // The trailing separator is added only when at least one entry was added above.
            if (hasItems)
                list.Add(new Separator());
        }

        private void CreateHideShowMenuItems(List<Object> items, IEnumerable<ChannelWrapperEx> wrappers, string text, Action<ChannelWrapperEx> action)
        {
            // An empty group adds no submenu at all.
            if (!wrappers.Any())
                return;
            var header = new MenuItem { Header = text };
            items.Add(header);
            var item = new MenuItem { Header = Properties.Resources.Graph_CreateHideShowMenuItems_Все };
            item.Click += delegate
            {
                // The "all" item applies the action to every wrapper in the list captured when the
                // menu was built.
                foreach (var cw in wrappers)
                    action(cw);
            };
            header.Items.Add(item);
            header.Items.Add(new Separator());
            // The list is ordered by IsIntegrable, so a separator goes in each time the value
            // changes, between the two groups.
            bool? isIntegrable = null;
            foreach (var cw in wrappers)
            {
                var value = ((IChannelWrapper)cw).Channel.IsIntegrable;
                if (isIntegrable == null)
                {
                    isIntegrable = value;
                }
                else if (isIntegrable != value)
                {
                    header.Items.Add(new Separator());
                    isIntegrable = value;
                }
                header.Items.Add(CreateHideShowMenuItem(cw, action));
            }
        }

        private MenuItem CreateHideShowMenuItem(ChannelWrapperEx channelWrapperEx, Action<ChannelWrapperEx> action)
        {
            var menuItem = new MenuItem();
            var textBlock = UserControlClasses.CreateTextBlock(((IChannelWrapper)channelWrapperEx).Channel.Name, ControlType.MenuItem);
            // The channel name is drawn in the channel's own trace colour so it matches the plot.
            textBlock.Foreground = new SolidColorBrush(channelWrapperEx.Color);
            menuItem.Header = textBlock;
            menuItem.Click += delegate { action(channelWrapperEx); };
            return menuItem;
        }
        #endregion
        #region Additional
        /// <summary>
        /// Only a graph with the MainGraph Id reacts to Shift peak swapping.
        /// </summary>
        public void SetMain(bool value)
        {
            _graph.Id = value ? MainGraph : String.Empty;
        }

        #endregion
        #region IAnalytic31UpdateControl

        /// <summary>
        /// Does nothing; only EndUpdate has an effect, refreshing the peak captions.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
            ShowPeaksCaption();
        }
        #endregion
        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local before the null check, so the check and the call
            // use the same delegate.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        #region Handling
        private void _graph_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shift+double-click restores the stored view; a single click passes through to the
            // chart.
            if (e.ClickCount <= 1) return;
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Assigns the state saved by the setup dialog or loaded from the project, and
                // marks the click handled so the chart does not process the double-click.
                _graph.ViewState = _storedViewState;
                e.Handled = true;
            }
        }

        private void _graph_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl is read from the keyboard state. Other keys and unmodified presses fall through
            // and stay unhandled.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                switch (e.Key)
                {
                    case Key.C:
                        CopyActiveChannelToClipboard(e);
                        return;
                    case Key.V:
                        PasteChannelsFromClipboard(e);
                        return;
                    case Key.Delete:
                        DeleteActiveChannel(e);
                        return;
                }
        }

        private void CopyActiveChannelToClipboard(KeyEventArgs e)
        {
            var wrapper = _graph.Channels.Active;
            if (wrapper == null)
                return;
            var channel = ((IChannelWrapper)wrapper).Channel;
            ClipboardChannelUtils.CopyChannels(new[] { channel });
            // Marked handled only after copying, so with no active channel Ctrl+C continues to
            // other handlers.
            e.Handled = true;
        }

        private void PasteChannelsFromClipboard(KeyEventArgs e)
        {
            var chrom = _chromatogramBind.Chromatogram;
            if (chrom == null)
                return;
            // The key is marked handled only when the paste succeeds; otherwise it passes on.
            if (ClipboardChannelUtils.PasteChannels(chrom)) e.Handled = true;
        }

        private void DeleteActiveChannel(KeyEventArgs e)
        {
            var chrom = _chromatogramBind.Chromatogram;
            if (chrom == null)
                return;
            var wrapper = _graph.Channels.Active;
            if (wrapper == null)
                return;
            var channel = ((IChannelWrapper)wrapper).Channel;
            // Permanent channels are kept, following the same rule as the context menu's delete
            // entry.
            if (channel.IsPermanent)
                return;
            chrom.Channels.Remove(channel);
            e.Handled = true;
        }
        #endregion

        #region GraphProperties

        #region IsMulderView
        private TextBlock _textBlock = new TextBlock { Text = "Mulder" };

        /// <summary>
        /// Starts true, so inactive channels start dimmed to AlphaChannel.
        /// </summary>
        private bool _isMulderView = true;
        public bool IsSingleChannelView
        {
            get { return _isSingleChannelView; }
            set
            {
                // Entering the mode narrows to the stored active peak at once, if there is one.
                _isSingleChannelView = value;
                if (value)
                    UpdateSingleChannelView();
                else
                {
                    // Leaving single-channel mode shows every channel again and resets the zoom.
                    _graph.Channels.ActiveOnly = false;
                    _graph.ViewAll();
                }
                // Refresh updates the toggle command's icon and text to the new value.
                SingleChannelView.Refresh();
            }
        }

        public bool IsChinaView
        {
            get { return _graph.IsChinaView; }
            set
            {
                // The value lives on the chart itself, so there is no backing field here.
                _graph.IsChinaView = value;
                ChinaView.Refresh();
            }
        }

        public bool IsMulderView
        {
            get { return _isMulderView; }
            set
            {
                _isMulderView = value;
                MulderView.Refresh();
                // RefreshAlpha applies or clears the inactive-channel opacity and tooltips for the
                // new mode.
                RefreshAlpha();
            }
        }

        /// <summary>
        /// Used only in Mulder view; picks the first permanent peak that has points.
        /// </summary>
        private void SelectFirstComponent(ChannelWrapperEx channelWrapper)
        {
            if (!IsMulderView || channelWrapper == null)
                return;

            // Picks the first permanent peak with points; when none matches, the chart's active
            // peak is set to null.
            var peak = channelWrapper.Channel.Peaks.FirstOrDefault(a => a.IsPermanent && a.Points != null);
            _graph.ActivePeak = peak;
        }

        private void RefreshAlpha()
        {
            if (IsMulderView)
            {
                // For example, the default AlphaChannel of 0.3 draws inactive channels at 30%
                // opacity; outside Mulder view they are fully opaque.
                _graph.InactiveChannelsOpacity = AlphaChannel;
                _graph.IsEnabledToolTip = true;
            }
            else
            {
                _graph.InactiveChannelsOpacity = 1;
                _graph.IsEnabledToolTip = false;
            }
        }

        /// <summary>
        /// Default opacity for inactive channels in Mulder view, persisted under the
        /// AlphaChannelStr key.
        /// </summary>
        private double _alphaChannel = 0.3;
        public double AlphaChannel
        {
            get { return _alphaChannel; }
            set
            {
                _alphaChannel = value;
                RefreshAlpha();
            }
        }
        #endregion

        #endregion

        private void SetActivePeak(Peak peak)
        {
            _activePeak = peak;
            UpdateSingleChannelView();
        }

        private void UpdateSingleChannelView()
        {
            if (!IsSingleChannelView)
                return;
            var peak = _activePeak;
            if (peak == null)
                return;
            var channel = peak.FindOwner<Channel>();
            // Only channels currently on the chart are searched, so a peak on a hidden channel
            // leaves the view unchanged.
            var cw = _graph.Channels.Cast<ChannelWrapperEx>().FirstOrDefault(a => a.Channel == channel);
            if (cw != null)
            {
                _graph.Channels.Active = cw;
                _graph.Channels.ActiveOnly = true;
                var points = peak.Points;
                if (points != null)
                {
                    // Zooms to the peak with one third of its width as padding on each side, e.g.
                    // 2.0–3.5 min gives 1.5–4.0. A zero-width peak leaves the zoom unchanged.
                    var dx = (points.End.Time - points.Begin.Time) / 3;
                    // A zero-width peak returns here, before Y is set, so neither axis changes and
                    // the active peak stays as the chart set it.
                    if (Utils.IsSame(dx, 0d, Double.Epsilon))
                        return;
                    _graph.ViewX.Minimum = points.Begin.Time - dx;
                    _graph.ViewX.Maximum = points.End.Time + dx;
                    var minY = Math.Min(Math.Min(points.Begin.Response, points.End.Response), points.Top.Response);
                    var maxY = Math.Max(Math.Max(points.Begin.Response, points.End.Response), points.Top.Response);
                    // The Y padding is a quarter of the response span, e.g. 10..90 becomes
                    // -10..110.
                    dx = (maxY - minY) / 4;
                    _graph.ViewY.Minimum = minY - dx;
                    _graph.ViewY.Maximum = maxY + dx;
                    // The peak is set active again after the range change, so the chart keeps it
                    // selected.
                    _graph.ActivePeak = peak;
                }
            }
        }

        /// <summary>
        /// Holds a wrapper for every channel of the last render, hidden ones included, while
        /// _graph.Channels holds only the shown ones.
        /// </summary>
        private readonly List<ChannelWrapperEx> _channelWrappers = new List<ChannelWrapperEx>();
        /// <summary>
        /// Property name raised when the chart's active channel changes, for bindings on
        /// ActiveChannel.
        /// </summary>
        public const String ActiveChannelProp = "ActiveChannel";
    }
}

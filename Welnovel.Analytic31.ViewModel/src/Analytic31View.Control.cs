/*
 * Decides which controls fill the main, up, down, right and left slots of the analytic view.
 * Setting ViewType or MainViewType runs SetupView, which picks a split container and content
 * controls from lazily created fields, reassigns the slot properties so bindings are notified,
 * then refreshes the visible-control list, the graphs' MSD mode and the recording indicator, and
 * stores the view. Per-scale view lists and a move table choose a fallback view when a scale drops
 * the current one. HideMode releases most controls and handlers and ReturnToNormalMode rebuilds
 * them; batch update, redraw, lazy initialization, marker and log handling round out the part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl;
using Welnovel.Analytic31.UserControls.Controls.PDA;

namespace Welnovel.Analytic31.ViewModel
{
    partial class Analytic31View
    {
        /// <summary>
        /// Forwards to the graph control, so reading or writing creates the graph's lazy value;
        /// _graph must be non-null, which holds between control creation and HideMode.
        /// </summary>
        public bool IsSingleChannelView
        {
            get
            {
                return _graph.Value.IsSingleChannelView;
            }
            set
            {
                _graph.Value.IsSingleChannelView = value;
            }
        }

        public Welnovel.Chromatogram.Model.Channel SpectrChannel
        {
            get; set;
        }


        #region ViewType

        public ViewType ViewType
        {
            get
            {
                return this._viewType;
            }

            set
            {
                // Compared before the field is overwritten, since afterwards the old value is
                // gone.
                var isViewChanged = _viewType != value;
                this._viewType = value;
                // Only the Extensions view keeps a selected extension; any other view clears it,
                // and CallOnChangedViewType then notifies SelectedExtensionId.
                if (_viewType != ViewType.Extensions)
                {
                    _selectedExtensionId = null;
                }
                bool needToSetup = true;
                // Changing view while only the up pane is shown switches to UpAndDown. That setter
                // already runs SetupView because the value differs, so needToSetup is cleared to
                // avoid a second setup. Example: MainViewType Up and view Mode → Channels gives
                // UpAndDown with one SetupView call.
                if (isViewChanged && MainViewType == MainViewType.Up)
                {
                    MainViewType = MainViewType.UpAndDown;
                    needToSetup = false;
                }
                if (needToSetup)
                {
                    SetupView();
                }
                // Runs even when the view did not change, so re-assigning the same view still
                // cancels background work and raises notifications.
                CallOnChangedViewType();
            }
        }

        /// <summary>
        /// Groups the three MSD views; MSDComponents counts as MSD even though SetupView does not
        /// put the classic graph in its up slot.
        /// </summary>
        public bool IsMSDViewType(ViewType viewType)
        {
            return viewType == ViewType.MSDComponents || viewType == ViewType.MSDQualityAnalyse ||
                   viewType == ViewType.MSDSpectr;
        }

        private void CallOnChangedViewType()
        {
            // Background work for the previous view is cancelled before listeners learn about the
            // new view.
            CancelBackgroundWorkerEx();
            OnPropertyChanged(ViewTypeStr);
            // Notified alongside the view because the ViewType setter may have just cleared the
            // extension id.
            OnPropertyChanged(SelectedExtensionIdStr);
        }

        #endregion

        #region MainViewType

        public MainViewType MainViewType
        {
            get
            {
                return this._mainViewType;
            }

            set
            {
                // An unchanged value returns early, so there is no log entry, no rebuild and no
                // notification.
                if (_mainViewType == value)
                {
                    return;
                }
                StaticLog.LogCommand("MainViewType=" + value);
                // Must be stored before SetupView, because SplitControl reads MainViewType to pick
                // the container.
                this._mainViewType = value;
                SetupView();
                OnPropertyChanged("MainViewType");
            }
        }

        #endregion



        /// <summary>
        /// Each slot setter compares references and only notifies on a real change; SetupView
        /// relies on this by setting null first to force a detach and reattach.
        /// </summary>
        public Object UpControl
        {
            get
            {
                return _upControl;
            }
            set
            {
                if (_upControl == value)
                {
                    return;
                }
                _upControl = value;
                OnPropertyChanged("UpControl");
            }
        }

        public object DownControl
        {
            get
            {
                return _downControl;
            }
            set
            {
                if (_downControl == value)
                {
                    return;
                }
                _downControl = value;
                OnPropertyChanged("DownControl");
            }
        }

        public object RightControl
        {
            get
            {
                return _rightControl;
            }
            set
            {
                if (_rightControl == value)
                {
                    return;
                }
                _rightControl = value;
                OnPropertyChanged("RightControl");
            }
        }

        public object MainControl
        {
            get
            {
                return _mainControl;
            }
            set
            {
                if (_mainControl == value)
                {
                    return;
                }
                _mainControl = value;
                OnPropertyChanged("MainControl");
            }
        }

        public object LeftControl
        {
            get
            {
                return _leftControl;
            }
            set
            {
                if (_leftControl == value)
                {
                    return;
                }
                _leftControl = value;
                OnPropertyChanged("LeftControl");
            }
        }

        #region BeginUpdate/EndUpdate
        /// <summary>
        /// BeginUpdate and EndUpdate are meant to bracket a batch of changes; only registered
        /// controls that implement IAnalytic31UpdateControl take part, others are skipped.
        /// </summary>
        protected void BeginUpdate()
        {
            Update(true);
        }

        protected void EndUpdate()
        {
            Update(false);
        }

        private void Update(bool isBegin)
        {
            UpdateAll(isBegin, _viewControls);
        }

        private void UpdateAll(bool isBegin, IEnumerable<IAnalytic31ViewControl> controls)
        {
            foreach (var i in controls)
            {
                var updateControl = i as IAnalytic31UpdateControl;
                if (updateControl == null)
                {
                    continue;
                }
                if (isBegin)
                {
                    updateControl.BeginUpdate();
                }
                else
                {
                    updateControl.EndUpdate();
                }
            }
        }

        #endregion

        #region Redraw
        /// <summary>
        /// Only the up and down slots are redrawn; the right slot and the main container are not
        /// included. Each graph receives the current active-connection sync flag.
        /// </summary>
        protected void Redraw()
        {
            RedrawAll(UpControl, DownControl);
        }

        private void RedrawAll(params object[] graphObj)
        {
            foreach (var i in graphObj)
            {
                var classicGraph = i as IAnalytic31GraphControl;
                if (classicGraph == null)
                {
                    continue;
                }
                classicGraph.Redraw(IsSyncWithActiveConnection);
            }
        }

        #endregion

        #region Moving of views

        /// <summary>
        /// Builds the allowed views per scale: small drops the combined ModeAndConfig view, medium
        /// drops separate Mode and Config, large drops all three. The move table lists fallbacks in
        /// order of preference. Example: going to large while on Config, ModeAndConfig is absent,
        /// so Information is chosen.
        /// </summary>
        private void SetupViews()
        {
            _smallViews = Enum.GetValues(typeof(ViewType)).Cast<ViewType>().ToList();
            _smallViews.Remove(ViewType.ModeAndConfig);
            _mediumViews = Enum.GetValues(typeof(ViewType)).Cast<ViewType>().ToList();
            _mediumViews.Remove(ViewType.Mode);
            _mediumViews.Remove(ViewType.Config);
            _largeViews = Enum.GetValues(typeof(ViewType)).Cast<ViewType>().ToList();
            _largeViews.Remove(ViewType.ModeAndConfig);
            _largeViews.Remove(ViewType.Mode);
            _largeViews.Remove(ViewType.Config);
            _moveViews = new Dictionary<ViewType, ViewType[]>
                             {
                                 {ViewType.Config, new[] {ViewType.ModeAndConfig, ViewType.Information}},
                                 {ViewType.Mode, new[] {ViewType.ModeAndConfig, ViewType.Information}},
                                 {ViewType.ModeAndConfig, new[] {ViewType.Mode, ViewType.Information}}
                             };
        }

        /// <summary>
        /// Checks every ordered pair of the three lists (six pairs) and throws Analytic31Exception
        /// if a view present in one scale has no usable fallback in another; SetupViews must have
        /// run first.
        /// </summary>
        private void CheckForMoveExists()
        {
            var allViews = new[] { _smallViews, _mediumViews, _largeViews };
            for (var i = 0; i < allViews.Length; i++)
            {
                var source = allViews[i];
                for (var j = 0; j < allViews.Length; j++)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    CheckForMoveExists(source, allViews[j]);
                }
            }
        }

        private void CheckForMoveExists(IEnumerable<ViewType> source, List<ViewType> dest)
        {
            foreach (var i in source)
            {
                if (dest.Contains(i))
                {
                    continue;
                }
                // A view missing from the destination with no move entry at all is a configuration
                // error.
                if (!_moveViews.ContainsKey(i))
                {
                    throw new Analytic31Exception("Отсутсвует переход для " + i);
                }
                // One fallback present in the destination is enough; order is resolved later in
                // SetCurrentViews.
                if (_moveViews[i].Any(type => dest.Contains(type)))
                {
                    continue;
                }
                throw new Analytic31Exception("Отсутсвует переход на результирующий вид для " + i);
            }
        }

        /// <summary>
        /// Replaces the active scale's list and, if the current view is not in it, moves to the
        /// first fallback that is. If no fallback is present the old view is kept; a view with no
        /// move entry throws KeyNotFoundException, which is logged, leaving _currentViews updated
        /// but ViewType unchanged.
        /// </summary>
        private void SetCurrentViews(List<ViewType> views)
        {
            try
            {
                _currentViews = views;
                var viewType = ViewType;
                if (!_currentViews.Contains(viewType))
                {
                    foreach (var type in _moveViews[viewType])
                    {
                        if (!_currentViews.Contains(type))
                        {
                            continue;
                        }
                        viewType = type;
                        break;
                    }
                }
                // Always goes through the setter, so SetupView and notifications run even when the
                // view stays the same.
                ViewType = viewType;
            }
            catch (Exception exception)
            {
                StaticLog.Log(exception, false);
            }
        }

        public bool IsShortView
        {
            get
            {
                return _isShortView;
            }
            set
            {
                if (value == _isShortView)
                {
                    return;
                }
                _isShortView = value;
                // The short and medium left controls are swapped here; both must have been created
                // beforehand.
                LeftControl = _isShortView ? _shortLeftControl : _mediumLeftControl;
                OnPropertyChanged("IsShortView");
            }
        }

        /// <summary>
        /// Only fills an empty left slot, with the medium control; an existing short or medium
        /// choice is kept.
        /// </summary>
        private void OnViewScaleChanged()
        {
            if (LeftControl != null)
            {
                return;
            }
            LeftControl = _mediumLeftControl;
        }

        #endregion

        public void HideMode()
        {
            // Results are cleared while the controls still exist, then static subscriptions are
            // removed, before the lazy fields are dropped.
            SetMSDSearchResult(null, true);
            SetChromatogramPackage(null, null, null, false, true);
            SubscribeToStatic(false);
            _processing = null;
            _components = null;
            _mode = null;
            _config = null;
            _modeAndConfig = null;
            _grad = null;
            _resultTable = null;
            _report = null;
            _channelTable = null;
            _graph = null;
            _graph3D = null;
            _msdSpectr = null;
            _msdQuality = null;
            // Up and down go through the properties so bindings release them; the main, right and
            // left slots keep their current values.
            UpControl = null;
            DownControl = null;
            _upAndDown = null;
            _downAndUp = null;
            _leftAndRight = null;
            _rightAndLeft = null;
            _upAndDownAndRight = null;
            _upOnly = null;
            _downOnly = null;
            // After this, SetupView, SplitControl and IsSingleChannelView would dereference null
            // fields until ReturnToNormalMode recreates the controls.
            _viewControls.Clear();
            _viewControls.Clear();
            ProjectColumnHandlers.Clear();
            GlobalColumnHandlers.Clear();
            ColumnHandlersFactory.Clear();
        }

        public void ReturnToNormalMode()
        {
            CreateControls();
        }

        /// <summary>
        /// Maps MainViewType to its split container; any value not listed falls to the down-only
        /// container. Reading Value creates the container on first use.
        /// </summary>
        private Object SplitControl
        {
            get
            {
                switch (MainViewType)
                {
                    case MainViewType.Up:
                        return _upOnly.Value;
                    case MainViewType.UpAndDown:
                        return _upAndDown.Value;
                    case MainViewType.DownAndUp:
                        return _downAndUp.Value;
                    case MainViewType.LeftAndRight:
                        return _leftAndRight.Value;
                    case MainViewType.RightAndLeft:
                        return _rightAndLeft.Value;
                    default:
                        return _downOnly.Value;
                }
            }
        }

        private void SetupView()
        {
            Object upControl = null;
            Object downControl = null;
            Object rightControl = null;
            Object mainControl = null;
            // The spectrum marker is shown on the graph only in the MSD spectrum view.
            _graph.Value.IsSpectrMarker = (ViewType == ViewType.MSDSpectr);
            // Any open extension windows are closed on every setup, even when the view stays the
            // same.
            GuiUtils.CloseAllExtensionWindows();
            bool isExtensionView = false;
            switch (ViewType)
            {
                case ViewType.Information:
                    mainControl = SplitControl;
                    upControl = _graph.Value;
                    // The Information view puts the graph above the extended mode-and-config
                    // control.
                    downControl = _modeAndConfigEx.Value;
                    break;

                case ViewType.ModeAndConfig:
                    mainControl = _upOnly.Value;
                    // The same control object is placed in both the up and down slots, shown
                    // inside the up-only container.
                    upControl = _modeAndConfig.Value;
                    downControl = _modeAndConfig.Value;
                    break;

                case ViewType.Mode:
                    mainControl = _upOnly.Value;
                    upControl = _mode.Value;
                    downControl = null;
                    break;

                case ViewType.Config:
                    mainControl = _upOnly.Value;
                    upControl = _config.Value;
                    downControl = null;
                    break;

                case ViewType.Channels:
                    mainControl = SplitControl;
                    upControl = _graph.Value;
                    downControl = _channelTable.Value;
                    break;

                case ViewType.Components:
                    mainControl = SplitControl;
                    upControl = _graph.Value;
                    downControl = _components.Value;
                    break;

                case ViewType.Processing:
                    mainControl = SplitControl;
                    upControl = _graph.Value;
                    downControl = _processing.Value;
                    break;

                case ViewType.Grad:
                    // Grad ignores MainViewType and always uses the three-pane container, with the
                    // components table below and the gradient control on the right.
                    mainControl = _upAndDownAndRight.Value;
                    upControl = _graph.Value;
                    downControl = _components.Value;
                    rightControl = _grad.Value;
                    break;

                case ViewType.Result:
                    mainControl = SplitControl;
                    upControl = _graph.Value;
                    downControl = _resultTable.Value;
                    break;

                case ViewType.ResultMiddle:
                    mainControl = SplitControl;
                    upControl = _graph.Value;
                    downControl = _resultMiddle.Value;
                    break;

                case ViewType.MSDComponents:
                    mainControl = SplitControl;
                    upControl = _msdComponents.Value;
                    downControl = _components.Value;
                    // Queued through the dispatcher so the peak is chosen after this setup
                    // finishes and the slots hold the new controls.
                    GuiUtils.BeginInvoke(new Action(SetupActivePeak));
                    break;

                case ViewType.MSDSpectr:
                    mainControl = SplitControl;
                    upControl = _graph.Value;
                    downControl = _msdSpectr.Value;
                    break;

                case ViewType.MSDQualityAnalyse:
                    mainControl = SplitControl;
                    upControl = _graph.Value;
                    downControl = _msdQuality.Value;
                    break;
                case ViewType.PDASpectr:
                    mainControl = _upOnly.Value;
                    upControl = _graph3D.Value;
                    downControl = null;
                    break;

                case ViewType.Report:
                    mainControl = _upOnly.Value;
                    upControl = _report.Value;
                    downControl = null;
                    break;

                case ViewType.Extensions:
                    mainControl = _upOnly.Value;
                    upControl = GetCalculationHostView(SelectedExtensionId);
                    downControl = null;
                    // IsExtensionView is true when the selected calculation is not shown inside
                    // the view.
                    isExtensionView = !Welnovel.Analytic31.Calculation.Classes.Extensions.IsCalcInView(SelectedExtensionId);
                    break;
            }

            IsExtensionView = isExtensionView;
            // Clearing every slot before assigning makes each setter notify even when the same
            // object returns, so bindings detach and reattach.
            MainControl = null;
            UpControl = null;
            DownControl = null;
            RightControl = null;
            MainControl = mainControl;
            UpControl = upControl;
            DownControl = downControl;
            RightControl = rightControl;
            // Rebuilt from the up, down and right slots only; the main container is never listed.
            _visibleControls.Clear();
            AddToVisibleCollection(UpControl as IAnalytic31ViewControl);
            AddToVisibleCollection(DownControl as IAnalytic31ViewControl);
            AddToVisibleCollection(RightControl as IAnalytic31ViewControl);
            foreach (var i in _visibleControls)
            {
                var analytic31Graph = i as IAnalytic31GraphControl;
                if (analytic31Graph == null)
                {
                    continue;
                }
                // Graphs get MSD mode only in the spectrum view; the cast requires every graph
                // control in a slot to be a UIElement.
                analytic31Graph.MSDMode = (ViewType == ViewType.MSDSpectr);
                var controlFe = (UIElement) analytic31Graph;
                controlFe.UpdateLayout();
            }
            // Runs after the slots are set so the indicator matches the new view, then the view is
            // stored.
            SetupShowRecIndicator();
            StoreView();
        }

        private void SetupActivePeak()
        {
            // An existing selection is kept; otherwise the first permanent peak of the active
            // channel is chosen, or null when there is none.
            if (SelectedPeak != null)
            {
                return;
            }
            var channel = ActiveChannel;
            if (channel == null)
            {
                return;
            }
            SelectedPeak = channel.Peaks.FirstOrDefault(a => a.IsPermanent);
        }

        public bool IsExtensionView
        {
            get
            {
                return _isExtensionView;
            }

            set
            {
                _isExtensionView = value;
                OnPropertyChanged("IsExtensionView");
            }
        }

        private void SetupShowRecIndicator()
        {
            // When synced with the active connection the indicator appears only in the Channels
            // view; otherwise it is always shown.
            if (IsSyncWithActiveConnection)
            {
                ShowRecIndicator = (ViewType == ViewType.Channels);
            }
            else
            {
                ShowRecIndicator = true;
            }
        }

        private void AddToVisibleCollection(IAnalytic31ViewControl control)
        {
            if (control == null)
            {
                return;
            }
            _visibleControls.Add(control);
        }

        private void AddToLazy(Lazy<IAnalytic31ViewControl> control)
        {
            _lazyControls.Add(control);
        }

        /// <summary>
        /// Runs once, guarded by _isInit. It forces every registered lazy control plus the graph,
        /// 3D and spectrum controls to be created, so the data grids they contain are registered
        /// before profiles are applied to them by id.
        /// </summary>
        private void InitAllLazy()
        {
            if (_isInit)
            {
                return;
            }
            _isInit = true;
            foreach (var i in _lazyControls)
            {
                if (!i.IsValueCreated)
                {
                    _ = i.Value;
                }
            }
            var graph = _graph;
            if (graph != null && !graph.IsValueCreated)
            {
                _ = graph.Value;
            }
            var graph3D = _graph3D;
            if (graph3D != null && !graph3D.IsValueCreated)
            {
                _ = graph3D.Value;
            }
            var msdSpectr = _msdSpectr;
            if (msdSpectr != null && !msdSpectr.IsValueCreated)
            {
                _ = msdSpectr.Value;
            }
            var dataGridIds = new[] { "#ComponentView #ResultTable", "#GroupView #ResultTable_master", "#ComponentsTable" };
            foreach (var i in dataGridIds)
            {
                var grid = (from j in DataGridExtension.RegisteredDataGrid
                            where DataGridExtension.GetId(j) == i
                            select j).FirstOrDefault();
                // A grid whose id is not registered yet is skipped without error.
                if (grid == null)
                {
                    continue;
                }
                ProjectDataGridProfiles.InitDataGrid(grid);
            }
        }

        /// <summary>
        /// Adds each control at most once and returns it, so it can wrap a constructor call inside
        /// a lazy factory.
        /// </summary>
        private T Register<T>(T viewControl) where T : IAnalytic31ViewControl
        {
            if (!_viewControls.Contains(viewControl))
            {
                _viewControls.Add(viewControl);
            }
            return viewControl;
        }

        private void ShowMarker(IEnumerable<Chromatogram.Model.Helpers.INumberAdapter> numberAdapters)
        {
            // Null clears the marker to NaN; non-null adapters turn NaN into negative infinity and
            // keep any existing finite value. The adapters then go to the shared GraphMarkers
            // instance.
            if (numberAdapters == null)
            {
                Marker = double.NaN;
            }
            else
            {
                if (double.IsNaN(Marker))
                {
                    Marker = double.NegativeInfinity;
                }
            }
            GraphMarkers.Instance.Marker = numberAdapters;
        }

        /// <summary>
        /// Takes the selected-channel getter only when the channel table implements IChannelTable,
        /// and adds the noise calculation and its setup to the table's menu; this also creates the
        /// table control.
        /// </summary>
        private void AddCustomMenu()
        {
            var channelTable = _channelTable.Value as IChannelTable;
            if (channelTable == null)
            {
                return;
            }
            _getChannel = channelTable.GetSelectedChannels;
            channelTable.AddToContextMenu(new System.Windows.Controls.MenuItem { Header = Properties.Resources.Analytic31View_AddCustomMenu_Посчитать_шум, Command = NoiseCalculation });
            channelTable.AddToContextMenu(new System.Windows.Controls.MenuItem { Header = Properties.Resources.Analytic31View_AddCustomMenu___настройка, Command = NoiseCalculationSetup });
        }

        private void OnLog(object sender, LogEventArgs args)
        {
            // Errors are not shown once exit has begun, when there is no exception, or when the
            // event is flagged as processing.
            if (_isExit)
            {
                return;
            }
            var exception = args.Exception;
            if (exception == null || args.IsProcessing)
            {
                return;
            }
            UserControlClasses.ShowError(exception);
        }

        private ErrorType GetErrorType(Exception exception)
        {
            // Only a faulted communication object counts as a connection error; any other
            // exception, including other communication exceptions, is Unknown.
            if (exception is CommunicationObjectFaultedException)
            {
                return ErrorType.Connection;
            }
            return ErrorType.Unknown;
        }
    }
}

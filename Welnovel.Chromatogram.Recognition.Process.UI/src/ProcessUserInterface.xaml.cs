/*
 * Drives a view that edits integration and identification settings and a grid, dGrid, of
 * integration events tied to chromatogram markers. Add and remove commands act on that grid, and
 * adding asks the plot for its active channel by publishing an array on the ChromatogramPlot
 * channel and reading it back. Selecting an event hooks its changes and publishes number adapters
 * for its marker to the plot, while adapter sets arriving from elsewhere are reported through
 * SelectionChanged(-1). A suggest action runs the recognition process asynchronously and fits peak
 * width against apex time to fill Width1 and Width2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Recognition.Process.UI.Properties;

namespace Welnovel.Chromatogram.Recognition.Process.UI
{
    /// <summary>
    /// Process view model.
    /// </summary>
    [DesignTimeVisible(false)]
    public partial class ProcessUserInterface : INotifyPropertyChanged, ISubscriber<IEnumerable<INumberAdapter>>
    {
        #region Private fields.

        /// <summary>
        /// Message channel name used both to query the plot (active channel, visible range) and to
        /// send it number adapters.
        /// </summary>
        private const string ChromatogramPlot = "ChromatogramPlot";
        private ProcessIntegration _processIntegration;
        private ProcessIntegration _processIntegrationMsd;
        private ProcessIdentification _processIdentificationMsd;
        private ProcessIdentification _processIdentification;
        private PlainObservableCollection<Event> _plainEvents;
        private IEnumerable<string> _components;
        private ExpertRecognitionSettings _expertSettings;
        private ChromatogramPackage _chromatogramPackage;
        private IProjectSettings _projectSettings;
        /// <summary>
        /// Name of the computed MsdVisibility property, raised together with ProjectSettings
        /// because it is derived from it.
        /// </summary>
        private const string MsdVisiblityStr = "MsdVisibility";
        /// <summary>
        /// Current grid selection; while selected, its wrapped event's PropertyChanged is hooked to
        /// OnEventPropertyChanged.
        /// </summary>
        private ItemWrapper<Event> _selectedEvent;
        /// <summary>
        /// The adapter set this view last published, kept so HandleMessage can recognise its own
        /// message by reference and ignore it.
        /// </summary>
        private IEnumerable<INumberAdapter> _numberAdapters;
        #endregion.

        #region Private methods.
        
        /// <summary>
        /// Creates commands.
        /// </summary>
        private void CreateCommands()
        {
            // The SelectedEvent setter calls RemoveEvent.RaiseCanExecuteChanged, so these commands
            // must exist before any selection is made.
            AddEvent = ProcessCommand.CreateCommand(
                AddEventExecute,
                AddEventCanExecute,
                "PlusBtnIcon",
                "PlusBtnDisabledIcon",
                Properties.Resources.ProcessUserInterface_CreateCommands_Добавить_событие_интегрирования);

            RemoveEvent = ProcessCommand.CreateCommand(
                RemoveEventExecute,
                RemoveEventCanExecute,
                "MinusBtnIcon",
                "MinusBtnDisabledIcon",
                Properties.Resources.ProcessUserInterface_CreateCommands_Удалить_событие_интегрирования);
        }

        public IProcessCommand RemoveEvent { get; private set; }

        private bool RemoveEventCanExecute(object obj)
        {
            // Removal needs events enabled and a selected row; the SelectedEvent setter re-raises
            // this check on every selection change.
            return !ProcessIntegration.DisableEvents && _selectedEvent != null;
        }

        private void RemoveEventExecute(object obj)
        {
            // Passing dGrid as sender reuses the grid delete handler, which removes all selected
            // rows. Selecting Count - 1 then moves to the last row, or to -1 (no selection) when
            // the grid is empty.
            OnDelete(dGrid, null);
            dGrid.SelectedIndex = dGrid.Items.Count - 1;
        }

        public IProcessCommand AddEvent { get; private set; }

        private bool AddEventCanExecute(object obj)
        {
            return !ProcessIntegration.DisableEvents;
        }

        private void AddEventExecute(object obj)
        {
            // Refreshing a collection view while an edit is open throws, so pending edits are
            // committed first.
            CommitEdit();
            var activeChannel = GetActiveChannel();
            if (activeChannel == null)
            {
                return;
            }

            var marker = new Marker { Group = "Rennodex.Chromatogram.Recognition.Process" };
            var @event = new Event(marker) { Type = EventType.Disable2Time };

            // The marker joins the channel before PlainEvents.Add gets the same marker list. The
            // returned wrapper is what the grid holds, so it is used to select the new row.
            activeChannel.Markers.Add(marker);
            var wrap = PlainEvents.Add(@event, activeChannel.Markers);
            CollectionViewSource.GetDefaultView(dGrid.ItemsSource).Refresh();

            dGrid.SelectedItem = wrap;
        }

        private Channel GetActiveChannel()
        {
            // A one-element array is published so a plot handler can write its active channel into
            // slot 0. If nothing is written, or that channel is not integrable, the first
            // integrable channel is used; when there is none the result is null and
            // AddEventExecute does nothing.
            var c = new Channel[1];
            MessageAggregator.Publish(c, ChromatogramPlot);
            var activeChannel = c[0];
            
            if (activeChannel == null || !activeChannel.IsIntegrable)
            {
                return ChromatogramPackage.Chromatogram.Channels.FirstOrDefault(a => a.IsIntegrable);
            }
            return activeChannel;
        }

        private void OnAddExecute(object sender, ExecutedRoutedEventArgs e)
        {
            AddEvent.Execute(null);
        }

        /// <summary>
        /// CanExecute handler for the routed add command; it mirrors AddEvent, so adding is blocked
        /// while events are disabled.
        /// </summary>
        private void OnAddCanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AddEvent.CanExecute(null);
        }

        #endregion.

        #region Public properties.

        public event PropertyChangedEventHandler PropertyChanged;

        public ProcessIntegration ProcessIntegration
        {
            get { return this._processIntegration; }
            set
            {
                this._processIntegration = value;
                this.PropertyChanged.Raise(this, "ProcessIntegration");
            }
        }

        public ProcessIntegration ProcessIntegrationMsd
        {
            get { return this._processIntegrationMsd; }
            set
            {
                this._processIntegrationMsd = value;
                this.PropertyChanged.Raise(this, "ProcessIntegrationMsd");
            }
        }

        public ProcessIdentification ProcessIdentificationMsd
        {
            get { return this._processIdentificationMsd; }
            set
            {
                this._processIdentificationMsd = value;
                this.PropertyChanged.Raise(this, "ProcessIdentificationMsd");
            }
        }

        public ProcessIdentification ProcessIdentification
        {
            get { return this._processIdentification; }
            set
            {
                this._processIdentification = value;
                this.PropertyChanged.Raise(this, "ProcessIdentification");
            }
        }

        public PlainObservableCollection<Event> PlainEvents
        {
            get { return this._plainEvents; }
            set
            {
                this._plainEvents = value;
                this.PropertyChanged.Raise(this, "PlainEvents");
            }
        }

        public IEnumerable<string> Components
        {
            get { return this._components; }
            set
            {
                this._components = value;
                this.PropertyChanged.Raise(this, "Components");
            }
        }

        public ExpertRecognitionSettings ExpertSettings
        {
            get { return this._expertSettings; }
            set
            {
                this._expertSettings = value;
                this.PropertyChanged.Raise(this, "ExpertSettings");
            }
        }

        public ChromatogramPackage ChromatogramPackage
        {
            get { return this._chromatogramPackage; }
            set
            {
                this._chromatogramPackage = value;
                this.PropertyChanged.Raise(this, "ChromatogramPackage");
            }
        }

        public IProjectSettings ProjectSettings
        {
            get { return this._projectSettings; }
            set
            {
                this._projectSettings = value;
                this.PropertyChanged.Raise(this, "ProjectSettings", MsdVisiblityStr);
            }
        }

        public Visibility MsdVisibility
        {
            get
            {
                return this.ProjectSettings != null && this.ProjectSettings.PeakSearchUseExtendedSettings
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public ItemWrapper<Event> SelectedEvent
        {
            get { return _selectedEvent; }
            set
            {
                try
                {
                    // Reassigning the same wrapper returns early, but the finally block still
                    // re-queries RemoveEvent.
                    if (_selectedEvent == value)
                    {
                        return;
                    }

                    if (_selectedEvent != null && _selectedEvent.Wrapped != null)
                    {
                        // The old event is unhooked before the new one is stored, so edits to a
                        // deselected event no longer reach the plot.
                        _selectedEvent.Wrapped.PropertyChanged -= OnEventPropertyChanged;
                    }
                    _selectedEvent = value;

                    if (_selectedEvent == null)
                    {
                        return;
                    }

                    if (_selectedEvent.Wrapped != null)
                    {
                        // Removing before adding keeps a single subscription even if this event
                        // was already hooked.
                        _selectedEvent.Wrapped.PropertyChanged -= OnEventPropertyChanged;
                        _selectedEvent.Wrapped.PropertyChanged += OnEventPropertyChanged;
                    }

                    // Called once directly so the plot gets the new selection's adapters at once,
                    // without waiting for an edit.
                    OnEventPropertyChanged(null, null);
                }
                finally
                {
                    RemoveEvent.RaiseCanExecuteChanged();
                }
            }
        }

        public event Action<int> SelectionChanged;

        public void SelectRecentItem(int value)
        {
            dGrid.SelectedIndex = value;
        }

        #endregion.

        #region Constructor.
        
        /// <summary> 
        /// Creates a new instance of <see cref="ProcessUserInterface"/>. 
        /// </summary> 
        public ProcessUserInterface()
        {
            InitializeComponent();
            CreateCommands();
            PluginHelper.DoAction(PluginHelper.ActionType.EnablePropertyChanged, dGrid);

            Loaded += ProcessUserInterface_Loaded;

            // Adapter messages on the TimeMarkersChanged channel arrive in HandleMessage, which
            // ignores this view's own adapter sets.
            MessageAggregator.Subscribe(this, "TimeMarkersChanged");
        }

        #endregion.

        #region Private methods

        private void ProcessUserInterface_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing and restoring the settings, with extra notifications, makes every binding
            // on ProjectSettings and MsdVisibility re-read once the view is loaded, even though
            // the reference ends up unchanged.
            var projectSettings = ProjectSettings;
            ProjectSettings = null;
            PropertyChanged.Raise(this, "ProjectSettings");
            ProjectSettings = projectSettings;
            PropertyChanged.Raise(this, "ProjectSettings");
            PropertyChanged.Raise(this, MsdVisiblityStr);
        }

        private void OnEventPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_selectedEvent != null && _selectedEvent.Wrapped != null)
            {
                var marker = _selectedEvent.Wrapped.Wrapped;
                // A marker whose type ends in 2Time and has no end value gets a default range 1%
                // inside the plot bounds, read back from the published two-element array. For
                // bounds 2 and 12 the margin is 0.1, so Time becomes 2.1 and Value 11.9; if
                // nothing fills the array, both become 0.
                if (!marker.Value.HasValue && marker.Type.EndsWith("2Time"))
                {
                    double[] c = new double[2];
                    MessageAggregator.Publish(c, ChromatogramPlot);
                    var oneRange = (c[1] - c[0]) * 0.01;
                    marker.Time = c[0] + oneRange;
                    marker.Value = c[1] - oneRange;
                }

                // Adapters are rebuilt on each change and stored before publishing, so
                // HandleMessage can tell this echo apart by reference.
                _numberAdapters = NumberAdaptersFactory.Create(marker);

                MessageAggregator.Publish(_numberAdapters, ChromatogramPlot);
            }
            var selectionChanged = SelectionChanged;
            if (selectionChanged != null)
            {
                selectionChanged(dGrid.SelectedIndex);
            }
        }

        private void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null)
            {
                return;
            } 

            if (grid.SelectedItems == null)
            {
                return;
            }

            CommitEdit();
            var collection = grid.ItemsSource as IList;
            if (collection == null)
            {
                return;
            }

            // Selected items are copied to an array first, because removing from the source
            // changes SelectedItems during the loop.
            foreach (var item in grid.SelectedItems.Cast<object>().ToArray())
            {
                collection.Remove(item);
            }
        }
        private void CommitEdit()
        {
            // The first call commits the current cell edit and the second commits the row, so a
            // row being edited is fully written back.
            dGrid.CommitEdit();
            dGrid.CommitEdit();
        }
        private void OnCanDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            var grid = sender as DataGrid;
            if (grid == null)
            {
                return;
            }

            e.CanExecute = grid.SelectedItems.Count > 0;
        }

        private void OnSuggestIntegrationParameters(object sender, MouseButtonEventArgs eventArgs)
        {
            #region Suggest integration parameters.

            // The suggestion run keeps the current widths, sets Base to 0 and disables events. It
            // is handed to the process through Extras under the ProcessIntegration type name, and
            // results arrive in OnAsyncCompleted.
            var processIntegration = new ProcessIntegration
            {
                Width1 = this.ChromatogramPackage.Chromatogram.ProcessIntegration.Width1,
                Width2 = this.ChromatogramPackage.Chromatogram.ProcessIntegration.Width2,
                Base = 0,
                DisableEvents = true
            };

            var extras = new Extras();
            extras.Item(new Extra {Key = typeof (ProcessIntegration).ToString()}).Value = processIntegration;

            ProcessEngine.Instance.RunAsync(new PluginData
            {
                Package = this.ChromatogramPackage,
                Processes = new[] {new Model.Process
                {
                    Id = "Rennodex.Chromatogram.Recognition.Process", 
                    Extras = extras
                    }
                }
            }, this.OnAsyncCompleted);
            #endregion.
        }

        private void OnAsyncCompleted(PluginData data, AggregateException exception, string chromatogramId)
        {
            // A failed run leaves the settings unchanged, as does a run with no integrable,
            // unedited channel or no peak with points.
            if (exception != null) return;

            var channels = data.Package.Chromatogram.Channels.Where(channel => channel.IsIntegrable && !channel.IsPeakPointsEdited).ToArray();
            if (channels.Length == 0) return;

            // Each peak with points gives one sample: X is its apex time and Y is its begin-to-end
            // time span times 30.
            var points = channels.SelectMany(channel => channel.Peaks, (channel, peak) => new
            {
                channel,
                peak
            }).Where(a => a.peak.Points != null).Select(a => new Point(
                a.peak.Points.Top.Time, (a.peak.Points.End.Time - a.peak.Points.Begin.Time) * 30
            )).ToArray();

            if (points.Length == 0) return;

            // With a single point the intercept is that point's Y and the slope stays 0, so both
            // widths get the same value.
            var first = points[0].Y;
            double b = 0;
            if (points.Length >= 2)
            {
                double meanX = points.Average(p => p.X);
                double meanY = points.Average(p => p.Y);
                // Least-squares slope of scaled peak width against apex time; the intercept
                // follows as meanY - b * meanX. If every apex has the same time the slope stays
                // zero and the intercept is the mean scaled width.
                if (points.Any(p => p.X != points[0].X))
                {
                    b = (points.Average(p => p.X * p.Y) - meanX * meanY) / (points.Average(p => p.X * p.X) - meanX * meanX);
                }
                // Example: apexes at 2 and 4 with spans 0.1 and 0.2 give Y values 3 and 6. Then b
                // = (15 - 13.5) / (10 - 9) = 1.5 and first = 4.5 - 1.5 * 3 = 0.
                first = meanY - b * meanX;
            }
            
            var oi = new ProcessIntegration();

            // Width1 is the fitted value at the earliest channel start and Width2 at the latest
            // channel end, rounded to one decimal. With the example over 0 to 10, Width1 = 0
            // (raised to 0.5 below) and Width2 = 15. Results go into this view's
            // ProcessIntegration, not the returned package.
            ProcessIntegration.Width1 = Math.Round(first + b * channels.Min(c => c.Samples.StartTime), 1);
            ProcessIntegration.Width2 = Math.Round(first + b * channels.Max(c => c.Samples.EndTime), 1);
            // Threshold and Asymmetry are reset to the values of a freshly constructed instance.
            ProcessIntegration.Threshold = oi.Threshold;
            ProcessIntegration.Asymmetry = oi.Asymmetry;

            // Width1 has a floor of 0.5, and Width2 is never left below Width1, which also covers
            // a negative slope.
            if (ProcessIntegration.Width1 < 0.5)
            {
                ProcessIntegration.Width1 = 0.5;
            }

            if (ProcessIntegration.Width2 < ProcessIntegration.Width1)
            {
                ProcessIntegration.Width2 = ProcessIntegration.Width1;
            }
        }

        private void UpdatePeakPoints(bool isOnlyEdited)
        {
            // Each peak with points has its retention begin and end overwritten with its point
            // times rounded to five decimals. With isOnlyEdited true, peaks whose points were not
            // edited keep their retention times.
            var peaks = ChromatogramPackage.Chromatogram.Channels.SelectMany(channel => channel.Peaks).Where(peak => peak.Points != null);
            foreach (var peak in peaks)
            {
                if (isOnlyEdited && !peak.IsPointsEdited)
                {
                    continue;
                }
                peak.Retention.BeginTime = Math.Round(peak.Points.Begin.Time, 5);
                peak.Retention.EndTime = Math.Round(peak.Points.End.Time, 5);
            }
        }

        private void OnUpdateOnlyEditedPeakPoints(object sender, RoutedEventArgs e)
        {
            UpdatePeakPoints(true);
        }

        private void OnUpdateAllPeakPoints(object sender, RoutedEventArgs e)
        {
            UpdatePeakPoints(false);
        }

        private void OnDataGridInitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null)
            {
                return;
            }

            // The commit is deferred through the dispatcher so it runs after the grid has finished
            // initializing the new row.
            Dispatcher.BeginInvoke(new Action(() => grid.CommitEdit(DataGridEditingUnit.Row, true)));
        }

        #endregion

        void ISubscriber<IEnumerable<INumberAdapter>>.HandleMessage(IEnumerable<INumberAdapter> message)
        {
            // Reference equality with the last set this view published filters out its own
            // messages; any other set is reported as a deselection with -1.
            if (message == _numberAdapters)
            {
                return;
            }
            var selectionChanged = SelectionChanged;
            if (selectionChanged != null)
            {
                selectionChanged(-1);
            }
        }
    }
}

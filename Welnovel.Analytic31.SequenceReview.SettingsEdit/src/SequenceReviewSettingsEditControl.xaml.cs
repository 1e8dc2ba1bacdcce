/*
 * A WPF control for editing sequence review settings, which treats its DataContext as the settings
 * object and binds the chromatogram selector to it. The user picks a connection, then a scheduler
 * log, and the events deserialized from that log are shown. Connection folders and .schlog files
 * are read from the common application data folder. Each read of Settings rescans the connections.
 * The chosen connection, the log path and the selected tab are written back into the settings
 * object. Each bindable property raises PropertyChanged so the XAML can follow it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.SequenceReview;
using Welnovel.Analytic31.SequenceReview.SettingsEdit.Properties;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.SequenceReview.SettingsEdit
{
    /// <summary>
    /// Interaction logic for SequenceReviewSettingsEditControl.xaml
    /// </summary>
    public partial class SequenceReviewSettingsEditControl : UserControl, INotifyPropertyChanged
    {
        private SequenceReviewSettings _settings = null;
        public SequenceReviewSettings Settings
        {
            get
            {
                // Every read of Settings, including reads made by bindings and by the handlers
                // below, rescans the connection folders. That rescan may reset SelectedConnection
                // from LastReviewedConnection, so this getter has side effects.
                GetConnections();
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }
        private IEnumerable<String> _connections = null;
        public IEnumerable<String> Connections
        {
            get { return _connections; }
            set
            {
                _connections = value;
                OnPropertyChanged("Connections");
            }
        }

        private String _selectedConnection = null;
        public String SelectedConnection
        {
            get { return _selectedConnection; }
            set
            {
                _selectedConnection = value;
                OnPropertyChanged("SelectedConnection");
            }
        }

        private IEnumerable<String> _sequenceLogs = null;
        public IEnumerable<String> SequenceLogs
        {
            get { return _sequenceLogs; }
            set
            {
                _sequenceLogs = value;
                OnPropertyChanged("SequenceLogs");
            }
        }

        private String _selectedSequenceLog = null;
        public String SelectedSequenceLog
        {
            get { return _selectedSequenceLog; }
            set
            {
                _selectedSequenceLog = value;
                OnPropertyChanged("SelectedSequenceLog");
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<Event> _events = null;
        public System.Collections.ObjectModel.ObservableCollection<Event> Events
        {
            get { return _events; }
            set
            {
                _events = value;
                OnPropertyChanged("Events");
            }
        }

        private Event _selectedEvent = null;
        public Event SelectedEvent
        {
            get { return _selectedEvent; }
            set
            {
                _selectedEvent = value;
                OnPropertyChanged("SelectedEvent");
            }
        }

        private List<String> _chromatograms = new List<String>();

        public IAnalytic31View View
        {
            get;
            set;
        }
        
        public SequenceReviewSettingsEditControl()
        {
            InitializeComponent();

            // Runs on each DataContext change. A context that is not a SequenceReviewSettings sets
            // Settings to null and stops before Source is touched.
            DataContextChanged += (o, e) =>
            {
                var settings = DataContext as SequenceReviewSettings;
                Settings = settings;
                if (settings == null)
                {
                    return;
                }
                // GroupsInfo must hold at least one entry, and View must already be set before the
                // DataContext arrives, because View.OpenedProjectId is read on the next line.
                Source.BindChromatograms(settings.GroupsInfo[0], "Chromatograms", "Project");
                Source.ProjectId = View.OpenedProjectId;
                
            };
        }

        public void RegisterIn(UniversalStorage storage)
        {
            
        }

        protected void OnPropertyChanged(String propertyName)
        {
            // The handler is copied to a local so that a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action<Boolean> DataValidChanged;
        private ISelectorChromatogram _source;
        /// <summary>
        /// The selector is built on first access and reused afterwards.
        /// </summary>
        public ISelectorChromatogram Source => _source ??  (_source = BuilderSelectorChromatogram.CreateSelectorChromatogram());

        private void GetConnections()
        {
            // Each subfolder under
            // CommonApplicationData\Welnovel\Logs\Welnovel.Panel.Scheduler.Log is treated as one
            // connection.
            var connectionsFolder =  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Welnovel\\Logs\\Welnovel.Panel.Scheduler.Log");
            // When the log root is missing, Connections keeps its previous value, which is null at
            // first.
            if (!Directory.Exists(connectionsFolder)) return;
            // Only the last path segment of each subfolder is kept; for example,
            // ...\Welnovel.Panel.Scheduler.Log\Line1 becomes Line1.
            Connections = Directory.GetDirectories(connectionsFolder).Select(Path.GetFileName);
            // The saved connection is reselected only when it is non-empty, and it is not checked
            // against the folders just scanned.
            if(!string.IsNullOrEmpty(_settings?.LastReviewedConnection))
                SelectedConnection = _settings?.LastReviewedConnection ?? "";
        }

        private void ConnectionsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection leaves the previously listed logs in place.
            if(SelectedConnection == null) return;
            // This read of Settings also reruns GetConnections, so SelectedConnection can be
            // reassigned from the value just stored.
            Settings.LastReviewedConnection = SelectedConnection;
            var logsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Welnovel\\Logs\\Welnovel.Panel.Scheduler.Log", SelectedConnection);
            // Lists the log names without their extension. GetFiles throws if the connection
            // folder no longer exists.
            SequenceLogs = Directory.GetFiles(logsFolder, "*.schlog").Select(Path.GetFileNameWithoutExtension);
        }

        private void SequenceLogsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedConnection == null) return;
            if(SelectedSequenceLog == null) return;

            // The extension removed when listing is added back to rebuild the path; for example,
            // Run01 becomes Run01.schlog inside the connection folder.
            var fileName = SelectedSequenceLog + ".schlog";
            var logsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Welnovel\\Logs\\Welnovel.Panel.Scheduler.Log", SelectedConnection, fileName);
            try
            {
                // If loading throws, Events and the settings are left unchanged.
                // LastReviewedSequence is stored only after a successful load and holds the full
                // file path, not the bare log name.
                Events = Serializer.DeserializeFromXml<Plan>(logsFolder).Events;
                Settings.LastReviewedSequence = logsFolder;
                Settings.IsShowSequenceDetail = TabSequences.IsSelected;
            }
            catch
            {
                // ignored
            }
        }

        private void SelectorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(Settings == null) return;
            // Records whether the sequences tab is selected; nothing is stored while no settings
            // object is set.
            Settings.IsShowSequenceDetail = TabSequences.IsSelected;
        }
    }
}

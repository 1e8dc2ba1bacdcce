/*
 * Gives a WPF editor in which the user picks chromatograms with a selector, sees the channels of
 * the first one as checkboxes, and plots the checked channels on a chart while keeping the chart's
 * zoom. On load it restores the selector from Settings.SelectedChromatograms and then listens to
 * the selector's Chromatograms and ProjectPath values. A chromatogram change stores the new paths
 * and rebuilds the channel list, while a project change clears the stored selection. Toggling a
 * checkbox adds or removes one name in Settings.ChannelList and the matching chart series. Two
 * commands send the selector back to the project and chromatogram that the plugin's package came
 * from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welnovel.Analytic3;
using Welnovel.Chromatogram.Manager;
using Welnovel.Converter.Common.CommonControls;
using Welnovel.Converter.CommonTypes;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Project;
using Welnovel.UI.Chart;

namespace Welnovel.Chromatogram.CopyChannel.Process.UI
{
    public partial class CopyChannelProcessUC : INotifyPropertyChanged, IWeakEventListener
    {
        #region [  Fields  ]

        /// <summary>
        /// Filled by CreateChannelList and read by Render to look up channels by name, so Render
        /// only works after a package has been loaded.
        /// </summary>
        private ChromatogramPackage _package;
        /// <summary>
        /// Chart view captured by BeginUpdate and put back by EndUpdate, so that changing the
        /// series does not reset the zoom; it keeps its old value if capturing throws.
        /// </summary>
        private byte[] _state;
        private CopyChannelProcessSettings _settings;
        public const string FilePrefix = "file:";

        #endregion

        #region [  Constructor  ]

        public CopyChannelProcessUC()
        {
            InitializeComponent();
            CreateCommands();

            Loaded += CopyChannelProcessUC_Loaded;
            Unloaded += CopyChannelProcessUC_Unloaded;
        }

        private void CopyChannelProcessUC_Unloaded(object s, RoutedEventArgs e)
        {
            // Listeners are released while unloaded and attached again on the next load.
            SetSelectorListeners(false);
            // Removing before adding keeps at most one Reloaded subscription, even when Unloaded
            // fires several times before the next load.
            Loaded -= CopyChannelProcessUC_Reloaded;
            Loaded += CopyChannelProcessUC_Reloaded;
        }

        private void CopyChannelProcessUC_Reloaded(object s, RoutedEventArgs e)
        {
            // One-shot handler that unsubscribes itself; the first load goes through
            // CopyChannelProcessUC_Loaded instead.
            Loaded -= CopyChannelProcessUC_Reloaded;
            SetSelectorListeners(true);
        }

        private void SetSelectorListeners(bool attach)
        {
            var dependency1 = DependencyPropertyDescriptor.FromProperty(ChromatogramsSelector.ChromatogramsProperty,
                                                                        typeof (ChromatogramsSelector));
            var dependency2 = DependencyPropertyDescriptor.FromProperty(ChromatogramsSelector.ProjectPathProperty,
                                                                        typeof (ChromatogramsSelector));
            // Both handlers are removed on every call, so calling with true twice still leaves one
            // subscription each, and false only detaches.
            dependency1.RemoveValueChanged(selector, ChromatogramsChanged);
            dependency2.RemoveValueChanged(selector, ProjectPathChanged);
            if (!attach)
                return;
            dependency1.AddValueChanged(selector, ChromatogramsChanged);
            dependency2.AddValueChanged(selector, ProjectPathChanged);
        }

        private void CopyChannelProcessUC_Loaded(object s, RoutedEventArgs e)
        {
            // Runs once; later loads are handled by the Reloaded path.
            Loaded -= CopyChannelProcessUC_Loaded;

            var chroms = Settings.SelectedChromatograms;
            // The provider of the package being edited, without a leading "file:" prefix.
            var id = UnPrefix(Settings.PluginData.Package.Chromatogram.Provider);

            CurrentProjectId = ProjectManager.GetFullProjectName(id);
            CurrentChromId = id;

            // The selector is restored before the listeners attach on the next step, so this
            // selection does not trigger ChromatogramsChanged and overwrite the stored settings.
            if (chroms.Any())
            {
                // The project is taken from the first stored chromatogram's path.
                selector.ProjectPath = ProjectManager.GetFullProjectName(chroms[0]);
                selector.SelectChromatogramsByPath(chroms.ToArray());
            }

            SetSelectorListeners(true);

            CreateChannelList();
        }

        #endregion

        #region [  Private Methods  ]

        /// <summary>
        /// Builds the panel from the first selected chromatogram only; any exception is shown in a
        /// message box.
        /// </summary>
        private void CreateChannelList()
        {
            try
            {
                var items = panel.Children;
                // The panel is emptied first, so it stays empty on an empty selection or a null
                // package, while the chart keeps its current series.
                items.Clear();

                var chrom = Settings.SelectedChromatograms.FirstOrDefault();
                if (String.IsNullOrEmpty(chrom))
                    return;

                _package = ChromatogramPackageSerializer.Deserialize(chrom,
                    ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties | ChromatogramPackageDepth.Samples);
                var package = _package;

                if (package == null)
                    return;

                // Integrable channels come first, each group sorted by name; for example,
                // integrable "UV" and "B" with non-integrable "A" give B, UV, A.
                var channels = from a in package.Chromatogram.Channels
                               orderby a.IsIntegrable descending, a.Name
                               select a;

                var selected = new List<string>();

                foreach (var channel in channels)
                {
                    var name = channel.Name;
                    var isChecked = Settings.ChannelList.Contains(name);
                    if (isChecked)
                        selected.Add(name);
                    var box = new CheckBox { Content = name, IsChecked = isChecked };
                    var dependency = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty,
                        typeof(CheckBox));

                    // The handler is attached after IsChecked has its starting value, so building
                    // the list does not fire IsCheckedChanged.
                    dependency.AddValueChanged(box, IsCheckedChanged);

                    items.Add(box);
                    
                }
                // Writing the list back drops stored names with no matching channel; for example,
                // a stored list {A, Z} with channels A and B becomes {A}.
                Settings.ChannelList = selected;
                // Passing true replaces every series on the chart with the checked channels.
                Render(selected, true);
            }
            catch (Exception exb)
            {
                MessageBox.Show(exb.ToString());
            }
        }

        private void IsCheckedChanged(object sender, EventArgs e)
        {
            var isChecked = (sender as CheckBox).IsChecked.GetValueOrDefault();
            var name = (sender as CheckBox).Content as string;

            var list = Settings.ChannelList;
            // The state is compared with the list, so a name is never added twice and a
            // notification that changes nothing has no effect.
            if (isChecked && !Settings.ChannelList.Contains(name))
            {
                list.Add(name);
                Render(new[] {name}, false);
            }
            else if (!isChecked && Settings.ChannelList.Contains(name))
            {
                list.Remove(name);
                Remove(name);
            }
            Settings.ChannelList = list;
        }

        /// <summary>
        /// Adds one ChannelWrapper per name found in _package, coloured from Core.GetIntColor, and
        /// skips names it cannot find. On any exception the chart is emptied completely. The zoom
        /// is captured first and restored in finally, even after a failure.
        /// </summary>
        private void Render(IEnumerable<string> names, bool clear)
        {
            try
            {
                BeginUpdate();

                if (clear)
                    chart.Plot.Channels.Clear();

                var channels = _package.Chromatogram.Channels;

                foreach (var name in names)
                {
                    var channel = channels.FirstOrDefault(a => a.Name == name);

                    if (channel == null)
                        continue;

                    var wrapper = new ChannelWrapper(channel)
                    {
                        Color = ToColor(Core.GetIntColor(channel))
                    };

                    chart.Plot.Channels.Add(wrapper);
                }
            }
            catch (Exception)
            {
                chart.Plot.Channels.Clear();
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Removes the first chart series with this name, if one exists.
        /// </summary>
        private void Remove(string name)
        {
            try
            {
                var channel = chart.Plot.Channels.FirstOrDefault(a => a.Name == name);
                if (channel == null)
                    return;

                chart.Plot.Channels.Remove(channel);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        private void BeginUpdate()
        {
            try
            {
                _state = chart.Plot.ViewState;
            }
            catch (Exception)
            {
            }
        }

        private void EndUpdate()
        {
            RestoreZoom(_state);
        }

        private void RestoreZoom(byte[] view)
        {
            try
            {
                // Null means no view was ever captured.
                if (view == null)
                    return;

                chart.Plot.ViewState = view;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unpacks an ARGB integer; for example, 0x80FF0000 gives A=128, R=255, G=0, B=0. Masking
        /// keeps each part within 0 to 255, also for negative values.
        /// </summary>
        private Color ToColor(int integer)
        {
            return new Color
                       {
                           A = Convert.ToByte((integer >> 24) & 255),
                           R = Convert.ToByte((integer >> 16) & 255),
                           G = Convert.ToByte((integer >> 8) & 255),
                           B = Convert.ToByte((integer & 255))
                       };
        }

        #endregion

        #region [  Public Members  ]

        #region [  Properties  ]

        /// <summary>
        /// Must be assigned before the control loads, because the Loaded handler and the event
        /// handlers use it without a null check.
        /// </summary>
        public CopyChannelProcessSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged("Settings");
            }
        }

        #endregion

        #region [  OnPropertyChanged  ]

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var evnt = PropertyChanged;
            if (evnt != null)
                evnt(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #endregion

        #region [  Interface Implementation  ]

        private void ProjectPathChanged(object sender, EventArgs e)
        {
            // Only the stored selection is cleared; the channel list is rebuilt when a
            // chromatogram change arrives.
            Settings.SelectedChromatograms = null;
        }

        private void ChromatogramsChanged(object sender, EventArgs e)
        {
            Settings.SelectedChromatograms = GetChromatograms();
            CreateChannelList();
        }

        /// <summary>
        /// Handles the same two property names as the value-changed handlers, for delivery through
        /// a weak-event manager. The cast throws for any args that are not
        /// PropertyChangedEventArgs, and other property names are ignored. It always returns true.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var pe = (PropertyChangedEventArgs)(e);

            if (pe.PropertyName == "ProjectPath")
            {
                Settings.SelectedChromatograms = null;
            }
            else if (pe.PropertyName == "Chromatograms")
            {
                Settings.SelectedChromatograms = GetChromatograms();
                CreateChannelList();
            }
            return true;
        }

        /// <summary>
        /// Collects the path of each selected chromatogram; any exception, such as a null
        /// collection, yields an empty list.
        /// </summary>
        private List<string> GetChromatograms()
        {
            try
            {
                var items = new List<string>();

                foreach (ChromatogramBase chrom in selector.Chromatograms)
                {
                    items.Add(chrom.Path);
                }

                return items;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        #endregion

        #region [  Menu Items  ]

        private void CreateCommands()
        {
            CurrentProject = new UCCommand(CurrentProjectExecuted, CurrentProjectCanExecute);
            CurrentChromatogram = new UCCommand(CurrentChromatogramExecuted, CurrentChromatogramCanExecute);
        }

        /// <summary>
        /// Null or empty input is returned unchanged, and only one prefix is removed, regardless of
        /// case: "FILE:file:x" gives "file:x".
        /// </summary>
        public static string UnPrefix(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            if (!value.StartsWith(FilePrefix, StringComparison.InvariantCultureIgnoreCase))
                return value;

            return value.Substring(FilePrefix.Length);
        }

        private string CurrentProjectId { get; set; }

        private string CurrentChromId { get; set; }

        public UCCommand CurrentProject { get; private set; }

        private bool CurrentProjectCanExecute(object param)
        {
            // Enabled only while the selector shows a project other than the original one.
            return selector.ProjectPath != CurrentProjectId;
        }

        private void CurrentProjectExecuted(object parame)
        {
            selector.ProjectPath = CurrentProjectId;
        }

        public UCCommand CurrentChromatogram { get; private set; }

        private bool CurrentChromatogramCanExecute(object param)
        {
            var chroms = selector.Chromatograms;

            // Enabled unless exactly one chromatogram is selected and it is the original one; a
            // null selection also counts as enabled.
            return chroms == null || chroms.Count() != 1 || chroms.First().Path != CurrentChromId;
        }

        private void CurrentChromatogramExecuted(object param)
        {
            // The project is set first, then the original chromatogram is selected by its path.
            selector.ProjectPath = CurrentProjectId;
            selector.SelectChromatogramsByPath(new[] {CurrentChromId});
        }

        #endregion
    }

    #region [  Class UCCommand  ]

    /// <summary>
    /// Passes Execute and CanExecute on to delegates. With no canExecute delegate the command
    /// reports false, and with no execute delegate Execute does nothing. Subscribers to
    /// CanExecuteChanged are also hooked to CommandManager.RequerySuggested, so WPF asks again
    /// whenever it suggests a requery.
    /// </summary>
    public class UCCommand : ICommand
    {
        private readonly Predicate<object> _canExecuteHandler;

        private readonly Action<object> _executeHandler;

        public UCCommand(Action<object> executed, Predicate<object> canExecute)
        {
            _executeHandler = executed;
            _canExecuteHandler = canExecute;
        }

        public void Execute(object parameter)
        {
            if (_executeHandler != null)
                _executeHandler(parameter);
        }

        public bool CanExecute(object parameter)
        {
            return (_canExecuteHandler != null) && _canExecuteHandler(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }
        private event EventHandler _canExecuteChanged;
    }

    #endregion
}

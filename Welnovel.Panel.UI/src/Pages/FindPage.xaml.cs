/*
 * Looks for devices by asking every loaded panel that implements IPluginSearch to search, and
 * lists each reported connection as a selectable SearchElement in FindResults. The searches are
 * queued off the UI thread, and each hit is posted back through the Dispatcher before it touches
 * the collection. The page's external control carries Apply, Cancel, Refresh and select-toggle
 * commands: Apply turns the selected hits into new profiles, and Cancel falls back to a default
 * profile or to the profile list.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Session.Helpers;
using Welnovel.Panel.UI.Helpers;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Pages
{
    public partial class FindPage : IPanelPage
    {
        public static readonly DependencyProperty IsSearchingProperty =
            DependencyProperty.Register("IsSearching", typeof (bool), typeof (FindPage), new PropertyMetadata(false));

        /// <summary>
        /// Shared instance behind Instance; Reset clears it so the next Instance call builds a new
        /// page.
        /// </summary>
        internal static FindPage _instance;

        private readonly ObservableCollection<SearchElement> _findResults = new ObservableCollection<SearchElement>();
        private UserControl _externalControl;

        public FindPage()
        {
            InitializeComponent();
            // Hooked in the constructor, so every later add or clear passes through the selection
            // handler below.
            _findResults.CollectionChanged += FindResultsCollectionChanged;
        }

        private void FindResultsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Once the list holds two or more hits, every change clears all selections. For
            // example, the first hit keeps IsSelected true, but adding a second sets both to
            // false, so only a lone device stays pre-selected.
            if (_findResults.Count > 1)
                foreach (var result in _findResults)
                {
                    result.IsSelected = false;
                }
        }

        public bool IsSearching
        {
            get { return (bool) GetValue(IsSearchingProperty); }
            set { SetValue(IsSearchingProperty, value); }
        }

        public static FindPage Instance
        {
            get { return _instance ?? (_instance = new FindPage()); }
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            // Each load of the page starts a fresh search.
            Search();
        }

        private void Search()
        {
            if (IsSearching)
                return;
            try
            {
                // Old hits are dropped first, so a refresh shows only what this run reports.
                FindResults.Clear();
                var enumerable = PluginFactory.Panels.OfType<IPluginSearch>().ToList();
                if (!enumerable.Any()) return;

                foreach (var search1 in enumerable)
                {
                    // Copy of the loop variable, so each queued lambda captures its own plugin
                    // rather than the shared iteration variable.
                    var search = search1;
                    // The plugin's Search is queued through PanelThreadHelper and may call back
                    // once per device. Each callback is posted to the Dispatcher because
                    // FindResults is bound to the UI and has to change on its thread.
                    PanelThreadHelper.QueueUserWorkItem(() => search.Search(parameters =>
                                    Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        // A hit is skipped when the same plugin already reported
                                        // that Serial. For example, plugin A reporting serial X
                                        // twice adds one row, while plugin B then reporting X adds
                                        // a second row.
                                        if (FindResults.Where(se => se.Plugin == search).All(se => se.ConnectionParameters.Serial != parameters.Serial))
                                            FindResults.Add(new SearchElement { ConnectionParameters = parameters, IsSelected = true, Plugin = search as IPlugin });

                                    }))));
                }
                // Queued right after the searches are handed out, not after they finish.
                Dispatcher.BeginInvoke(new Action(() => IsSearching = false));
            }
            catch (Exception ex)
            {

            }
        }

        public ObservableCollection<SearchElement> FindResults
        {
            get { return _findResults; }
        }

        public FrameworkElement ExternalControl
        {
            get
            {
                // Built once and cached. The select-toggle command gets no can-execute handler,
                // while the other three are disabled whenever IsSearching is true.
                return _externalControl ??
                    (_externalControl = new FindPageExternalControl
                    {
                        CommandOk = new SimpleCommand(Properties.Resources.FindPage_Apply, CommandOkExecuted, CommandOkCanExecute, false),
                        CommandCancel = new SimpleCommand(Properties.Resources.FindPage_Cancel, CommandCancelExecuted, CommandCancelCanExecute, false),
                        CommandRefresh = new SimpleCommand(Properties.Resources.FindPage_Refresh, CommandRefreshExecuted, CommandRefreshCanExecute, false),
                        CommandDeselectAll = new SimpleCommand(Properties.Resources.FindPage_UnCheck, CommmandDeselectAllExecuted, null, false)
                    });
            }
        }

        public string CurrentHelpKey
        {
            get { return "Search"; }
        }

        public void Reset()
        {
            // DataContext is cleared through PanelThreadHelper.BeginInvoke, while the static
            // instance is dropped at once.
            PanelThreadHelper.BeginInvoke(new Action(() => DataContext = null));
            _instance = null;
        }

        private bool CommandRefreshCanExecute(ICommand arg1, object arg2)
        {
            return !IsSearching;
        }

        private void CommandRefreshExecuted(ICommand arg1, object arg2)
        {
            Search();
        }

        private bool CommandCancelCanExecute(ICommand arg1, object arg2)
        {
            return !IsSearching;
        }

        private void CommandCancelExecuted(ICommand arg1, object arg2)
        {
            // With no profiles at all, a first-launch profile with one empty session is created
            // and selected before going to the connections page; otherwise the user goes back to
            // the profile list.
            if (ProfileManager.Instance.Profiles.Count == 0)
            {
                var dp = new Profile.Profile { IsFirstLaunch = true };
                dp.Sessions.Items.Add(new Session.Session());
                ProfileManager.Instance.Profiles.Add(dp);
                dp.IsSelected = true;
                GlobalCommands.NavigateToConnections.Execute(null);
            }
            else
            {
                GlobalCommands.NavigateToProfiles.Execute(null);
            }
        }

        private bool CommandOkCanExecute(ICommand arg1, object arg2)
        {
            return !IsSearching;
        }

        private void CommandOkExecuted(ICommand arg1, object arg2)
        {
            // ToArray snapshots the selected hits. Each one becomes a first-launch profile named
            // after its serial, with one empty session and a fresh GUID in braced "B" form.
            foreach (var searchResult in FindResults.Where(fr => fr.IsSelected).ToArray())
            {
                var profile = new Profile.Profile
                {
                    Id = searchResult.Plugin.Id,
                    Connection = searchResult.ConnectionParameters,
                    Name = searchResult.ConnectionParameters.Serial,
                    ProfileId = Guid.NewGuid().ToString("B"),
                    IsFirstLaunch = true
                };
                profile.Sessions.Items.Add(new Session.Session());
                ProfileManager.Instance.Profiles.Add(profile);
            }
            // If no hit was selected, this is an existing profile. The selection is posted to the
            // Dispatcher, so it runs after the navigation call has returned.
            var lastProfile = ProfileManager.Instance.Profiles.LastOrDefault();
            GlobalCommands.NavigateToConnections.Execute(null);
            if (lastProfile != null)
                Dispatcher.BeginInvoke(new Action(() => lastProfile.IsSelected = true));
        }

        private void CommmandDeselectAllExecuted(ICommand command, object o)
        {
            // Works as a toggle: if any hit is selected, all are cleared; if none is, all are
            // selected.
            var isAnySelected = FindResults.Any(fr => fr.IsSelected);
            foreach (var searchResult in FindResults)
            {
                searchResult.IsSelected = !isAnySelected;
            }
        }
    }

    public class SearchElement : NotifyPropertyChanged
    {
        private bool _isSelected;
        private ConnectionParameters _connectionParameters;
        private IPlugin _plugin;

        public IPlugin Plugin
        {
            get { return _plugin; }
            set { SetProperty(ref _plugin, value); }
        }

        public ConnectionParameters ConnectionParameters
        {
            get { return _connectionParameters; }
            set { SetProperty(ref _connectionParameters, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }


    internal class ItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SerialTemplate { get; set; }
        public DataTemplate TcpTemplate { get; set; }
        /// <summary>
        /// Returns null for anything that is not a SearchElement or that has no connection
        /// parameters. Tcp uses TcpTemplate, and every other connection type falls back to
        /// SerialTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var serchElemnt = item as SearchElement;
            if (serchElemnt == null)
                return null;
            if (serchElemnt.ConnectionParameters == null)
                return null;
            if (serchElemnt.ConnectionParameters.ConnectionType != ConnectionType.Tcp)
                return SerialTemplate;

            return TcpTemplate;
        }
    }

    class AddressConverter : UI.Common.Helpers.MultiConverterBase<AddressConverter>
    {
        /// <summary>
        /// Expects two addresses boxed as uint, then the device role. With fewer than three values,
        /// Binding.DoNothing leaves the target unchanged.
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 3)
                return System.Windows.Data.Binding.DoNothing;
            var ip =  new System.Net.IPAddress( (uint)values[0]);
            var gt = new System.Net.IPAddress((uint)values[1]);
            var role = values[2] as DeviceType?;
            
            // Moxa devices show the second address. Any other role, including a value that is not
            // a DeviceType, shows the first.
            return ( role == DeviceType.Moxa ? gt : ip).ToString();

        }

    }
}

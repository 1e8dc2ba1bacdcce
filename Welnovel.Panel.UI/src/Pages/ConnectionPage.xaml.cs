/*
 * Code-behind for a WPF page that edits instrument profiles. It handles routed commands that add
 * and remove a profile's sessions, clear a session's project or method, start analysis or data
 * collection, clear or open diagnostic log folders, create desktop or startup shortcuts, and add,
 * delete or pick peripheral connections. Many handlers find their target by reading the
 * DataContext of the element that raised the command, so the command source must sit inside a
 * Profile or Session context. Device discovery for the MSD and periphery popups runs on worker
 * threads, and each device found is added to Msds or Periphery back on the UI thread. _tabsPanel,
 * captured when the tab strip loads, lets the selection and mouse handlers re-run the
 * scroll-into-view logic.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Maintenance;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Profile;
using Welnovel.Panel.Scheduler;
using Welnovel.Panel.Session;
using Welnovel.Panel.SimplePM3.Helpers;
using WshRuntimeLibrary = IWshRuntimeLibrary;
using Welnovel.Panel.Periphery.Common.Ui;
using Welnovel.Panel.UI.Common.Helpers;
using Welnovel.Panel.IPC;
using Welnovel.Panel.TaskManager.Helpers;
using Welnovel.Wcf;
using Welnovel.UsrManagement;
using Welnovel.Panel.Peripheral.Common;
using System.IO;
using Welnovel.MoxaManagement;
using Welnovel.ModBus.Slave.UI;
using Welnovel.Converter.Logger;
using System.Net;
using Welnovel.Panel.Common.Helpers;
using System.Diagnostics;


namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Interaction logic for ConnectionPage.xaml
    /// </summary>
    public partial class ConnectionPage : UserControl, IPanelPage
    {
        #region Fields (5) 

        /// <summary>
        /// Backing field for Instance; Reset sets it to null so that the next Instance access
        /// builds a new page.
        /// </summary>
        internal static ConnectionPage _instance;
        /// <summary>
        /// Created on first read of ExternalControl and then reused.
        /// </summary>
        private UserControl _externalControl;
        /// <summary>
        /// Tab-strip panel stored by OnTabLoaded; TabSelected and ProfilePreviewMouseDown pass it
        /// back to OnTabLoaded, which returns early while it is still null.
        /// </summary>
        private StackPanel _tabsPanel;

        /// <summary>
        /// Results of the MSD search, refilled each time MsdPopupOpened runs; the collection is
        /// created on first read of Msds.
        /// </summary>
        private ObservableCollection<ConnectionParameters> _msds;
        /// <summary>
        /// Results of the periphery search, refilled by PeripherySearchPopupOpened; created on
        /// first read of Periphery.
        /// </summary>
        private ObservableCollection<ConnectionParameters> _periphery;


        #endregion Fields 

        #region Constructors (1) 

        public ConnectionPage()
        {            
            InitializeComponent();
        }


        #endregion Constructors 

        #region Properties 

        /// <summary>
        /// Creates the page on first access and returns that same object until Reset clears
        /// _instance.
        /// </summary>
        public static ConnectionPage Instance
        {
            get { return _instance ?? (_instance = new ConnectionPage()); }
        }

        public FrameworkElement ExternalControl
        {
            get
            {
                return _externalControl ?? (_externalControl = new ConnectionPageExternalControl());
            }
        }

        public string CurrentHelpKey
        {
            get { return "Connection"; }
        }

        #endregion Properties 

        #region Methods 

        /// <summary>
        /// Returns sender's DataContext as T, or null when sender is not a FrameworkElement or its
        /// DataContext is not a T. Command handlers pass e.OriginalSource, so the result is the
        /// data item bound to the control that raised the command.
        /// </summary>
        private T GetContextFromElement<T>(object sender) where T : class
        {
            FrameworkElement element = sender as FrameworkElement;
            return element == null ? null : element.DataContext as T;
        }

        private void CommandClearProjectCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        private void CommandClearProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Session.Session session = GetContextFromElement<Session.Session>(e.OriginalSource);
            if (session == null)
                return;
            session.AnalyticProjectName = string.Empty;
        }

        private void CommanCommandClearMethodCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

        }

        private void CommandCommandClearMethodExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Session.Session session = GetContextFromElement<Session.Session>(e.OriginalSource);
            if (session == null)
                return;
            session.AnalyticMethodName = null;
        }

        private void CommanAddSessionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // When the profile or its instrument is missing, CanExecute keeps its default value of
            // false.
            Profile.Profile profile = GetContextFromElement<Profile.Profile>(e.OriginalSource);
            if (profile == null || profile.Instrument == null)
                return;
            // Allowed only while no instrument stage is Analytic and there are fewer than 9
            // sessions; for example, 8 sessions enables the command and 9 disables it.
            e.CanExecute = profile.Instrument.Stage.All(s => s != InstrumentStage.Analytic) &&
                           profile.Sessions.Items.Count < 9;
        }


        private void CommandAddSessionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Profile.Profile profile = GetContextFromElement<Profile.Profile>(e.OriginalSource);
            if (profile == null)
                return;
            // Refuses to add while any stage is Analytic, the same guard that CanExecute applies;
            // the 9-session cap is enforced only in CanExecute.
            if (profile.Instrument.Stage.Any(s => s == InstrumentStage.Analytic))
                return;
            profile.Sessions.Items.Add(new Session.Session());
        }

        private void CommandDeleteSessionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts disabled, so the early return below leaves the command off.
            e.CanExecute = false;
            Profile.Profile profile = GetContextFromElement<Profile.Profile>(e.OriginalSource);
            if (profile == null || profile.Instrument == null)
                return;

            // Requires at least two sessions so that one always remains; for example, 2 sessions
            // enables deletion and 1 disables it.
            e.CanExecute = profile.Instrument.Stage.All(s => s != InstrumentStage.Analytic) &&
                           profile.Sessions.Items.Count > 1;
        }



        private void CommandDeleteSessionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Profile.Profile profile = GetContextFromElement<Profile.Profile>(e.OriginalSource);
            if (profile == null)
                return;
            if (profile.Instrument.Stage.Any(s => s == InstrumentStage.Analytic))
                return;
            // Always removes the last session, whichever session element raised the command.
            if (profile.Sessions.Items.Count > 1)
                profile.Sessions.Items.Remove(profile.Sessions.Items.Last());
        }

        private void CommandCreateProjectCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            // Enabled only when the command comes from an element whose DataContext is a Session.
            if (GetContextFromElement<Session.Session>(e.OriginalSource) == null)
                return;
            e.CanExecute = true;
        }

        private void CommandCreateProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CommandApplyNewProjewctCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandApplyNewProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void CommandClearDiagnosticsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Profile.Profile profile = GetContextFromElement<Profile.Profile>(e.OriginalSource);
            if (profile == null)
                return;
            // Each profile's diagnostics are kept in a subfolder of DiagnosticLog.BinaryLogFolder
            // named after the profile.
            string path = System.IO.Path.Combine(DiagnosticLog.BinaryLogFolder, profile.Name);
            if (!Directory.Exists(path)) return;

            // Deletes the subfolders recursively, then the top-level files, and keeps the profile
            // folder itself. Each failure is swallowed, so one locked item does not stop the rest.
            foreach (string dir in Directory.EnumerateDirectories(path))
            {
                try
                {
                    Directory.Delete(dir, true);
                }
                catch { }
            }
            foreach (string file in Directory.EnumerateFiles(path))
            {
                try
                {
                    File.Delete(file);
                }
                catch { }
            }


        }

        private void CommandShowDiagnosticsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Profile.Profile profile = GetContextFromElement<Profile.Profile>(e.OriginalSource);
            if (profile == null)
                return;
            string path = System.IO.Path.Combine(DiagnosticLog.BinaryLogFolder, profile.Name);
            if (!Directory.Exists(path)) return;
            // Hands the folder path to Process.Start, which opens it with its default handler.
            Process.Start(path);
        }

        private void CommandStartAnalyticCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ProfileManager.Instance.ActiveProfile != null;
        }


        private void CommandStartAnalyticExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (ProfileManager.Instance.ActiveProfile == null)
                return;
            Session.Session session = GetContextFromElement<Session.Session>(e.OriginalSource);
            if (session == null)
                return;
            // The session is read from the UI element first, and StartSession then runs as a
            // queued work item, so this handler returns at once.
            PanelThreadHelper.QueueUserWorkItem(() => { ProfileManager.Instance.ActiveProfile.StartSession(session); });
        }


        private void CommandStartDataCollectionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ProfileManager.Instance.ActiveProfile != null;
        }


        private void CommandStartDataCollectionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (ProfileManager.Instance.ActiveProfile == null)
                return;
            Session.Session session = GetContextFromElement<Session.Session>(e.OriginalSource);
            if (session == null)
                return;
            // Unlike StartAnalytic, this starts data collection directly on the calling thread.
            ProfileManager.Instance.ActiveProfile.StartDataCollection(session);
        }

        private void CommandCreateShortCutCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }


        private void CommandCreateShortCutExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Profile.Profile profile = GetContextFromElement<Profile.Profile>(e.OriginalSource);
            if (profile == null)
                return;
            // The desktop shortcut runs this program with a Profile= argument carrying the profile
            // id and is named after the profile.
            CreateShortCut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), profile.Name,
                string.Format(" Profile={0}", profile.ProfileId));
        }

        private static void CreateShortCut(string directory, string name, string arguments)
        {
            // The running assembly's location becomes the shortcut's target and icon, and its
            // folder becomes the working directory.
            string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            name += ".lnk";
            // Creates the shell automation object through COM from a class id. The shortcut object
            // it returns is written to disk only when Save is called.
            WshRuntimeLibrary.WshShell shell = (WshRuntimeLibrary.WshShell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));

            // CorrectFileName runs after .lnk is appended, so only the name is cleaned; the dot
            // survives because it is a valid character.
            WshRuntimeLibrary.IWshShortcut shortcut = (WshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(Path.Combine(directory,
                                                                                                    CorrectFileName(name)));
            shortcut.TargetPath = assemblyPath;
            shortcut.IconLocation = assemblyPath;
            shortcut.Arguments = arguments;
            shortcut.WorkingDirectory = Path.GetDirectoryName(assemblyPath);
            shortcut.Save();
        }


        /// <summary>
        /// Folds every character that Path reports as invalid in file names or paths, plus the
        /// double quote, through string.Replace; for example, A/B:C becomes ABC.
        /// </summary>
        public static string CorrectFileName(string fileName)
        {
            return Path.GetInvalidFileNameChars().Concat(Path.GetInvalidPathChars()).Concat(new[] { '\"' }).Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        /// <summary>
        /// Clears DataContext later on the UI thread but clears _instance at once, so a following
        /// Instance call creates a new page.
        /// </summary>
        public void Reset()
        {
            PanelThreadHelper.BeginInvoke((() => { DataContext = null; }));
            _instance = null;
        }

        /// <summary>
        /// Keeps a Startup-folder shortcut in step with the check box: unchecking deletes it if
        /// present, and checking creates it if absent. The profile used is the first one with
        /// IsSelected, not the check box's DataContext.
        /// </summary>
        private void AutoStartChecked(object sender, RoutedEventArgs e)
        {
            CheckBox elem = sender as CheckBox;
            if (elem == null)
                return;
            Profile.Profile profile = ProfileManager.Instance.Profiles.FirstOrDefault(p => p.IsSelected);
            if (profile == null)
                return;
            string startUpDir = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            string shotCutName = CorrectFileName(profile.Name + ".lnk");
            string fullShotCutName = Path.Combine(startUpDir, shotCutName);
            if (!elem.IsChecked.GetValueOrDefault())
            {
                if (File.Exists(fullShotCutName))
                    System.IO.File.Delete(fullShotCutName);
            }
            else
            {
                if (!File.Exists(fullShotCutName))
                    CreateShortCut(startUpDir, profile.Name, string.Format(" Profile={0} /NoLogin", profile.ProfileId));
            }
        }





        /// <summary>
        /// Clears the list on the UI thread, then searches for Pm3 devices on a worker thread. Each
        /// result is added through PanelThreadHelper.Invoke, because WPF raises an error when a
        /// bound ObservableCollection is changed from another thread.
        /// </summary>
        private void MsdPopupOpened(object sender, EventArgs e)
        {
            Msds.Clear();
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                Pm3Searcher.Search(parameters => PanelThreadHelper.Invoke((Action)(() => Msds.Add(parameters))), DeviceType.Pm3, false);
            });
        }

        public ObservableCollection<ConnectionParameters> Msds
        {
            get { return _msds ?? (_msds = new ObservableCollection<ConnectionParameters>()); }
        }

        public ObservableCollection<ConnectionParameters> Periphery
        {
            get { return _periphery ?? (_periphery = new ObservableCollection<ConnectionParameters>()); }
        }

        private void MsdSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PopupMsd.IsOpen = false;
            PopupMsd.IsOpen = true;
            PopupMsd.IsOpen = false;

            Profile.Profile profile = GetContextFromElement<Profile.Profile>(sender);
            if (profile == null)
                return;
            // Uses only the first newly added item; a change with no added ConnectionParameters
            // leaves the profile untouched.
            var connection = e.AddedItems.OfType<ConnectionParameters>().FirstOrDefault();
            if (connection == null)
                return;
            // Copies only the MSD address and port into the profile's connection.
            profile.Connection.MsdAddress = connection.MsdAddress;
            profile.Connection.MsdPort = connection.MsdPort;
        }


        /// <summary>
        /// Returns unless a Profile tab is selected and element's DataContext is a Session; any
        /// exception from MethodHelper.GetPackage is logged and not rethrown.
        /// </summary>
        private void MethodSelected(FrameworkElement element, string method)
        {
            try
            {
                if (!(TcProfiles.SelectedItem is Profile.Profile))
                    return;
                if (!(element.DataContext is Session.Session))
                    return;
                MethodHelper.GetPackage(method);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{0DC471DC-BCFE-456F-8391-91E5A6627E7F}");
            }
        }

        /// <summary>
        /// Turns the wheel into horizontal scrolling of the tab strip by a fixed 50 units per
        /// event, whatever the size of Delta: a positive Delta scrolls left and any other value
        /// scrolls right.
        /// </summary>
        private void OnTabMouseWheel(object sender, MouseWheelEventArgs e)
        {
            StackPanel currentElement = sender as StackPanel;
            if (currentElement == null)
                return;
            ScrollViewer ownerScrollViewer = currentElement.Parent as ScrollViewer;
            if (ownerScrollViewer == null)
                return;
            if (e.Delta > 0)
                ownerScrollViewer.ScrollToHorizontalOffset(ownerScrollViewer.HorizontalOffset - 50);
            else
                ownerScrollViewer.ScrollToHorizontalOffset(ownerScrollViewer.HorizontalOffset + 50);
        }

        /// <summary>
        /// Stores sender before the type check, so a sender that is not a StackPanel sets
        /// _tabsPanel to null.
        /// </summary>
        private void OnTabLoaded(object sender, RoutedEventArgs e)
        {
            StackPanel element = sender as StackPanel;
            _tabsPanel = element;
            if (element == null)
                return;
            TabControl ownerTabControl = element.GetVisualParent<TabControl>();
            if (ownerTabControl == null)
                return;
            ScrollViewer ownerScrollViewer = element.Parent as ScrollViewer;
            if (ownerScrollViewer == null)
                return;

            // Gets the container of the selected tab so that its position relative to the
            // TabControl can be measured.
            TabItem selectedTabItem = ownerTabControl.ItemContainerGenerator.ContainerFromItem(ownerTabControl.SelectedItem) as TabItem;
            if (selectedTabItem == null)
                return;
            Point position = selectedTabItem.TranslatePoint(new Point(0, 0), ownerTabControl);
            // Scrolls when the tab starts left of the control or within 100 units of its right
            // edge; for example, with X = 650 in a control 700 wide, 650 > 600, so the offset
            // grows by 650.
            if (position.X < 0 || position.X > ownerTabControl.ActualWidth - 100)
                ownerScrollViewer.ScrollToHorizontalOffset(ownerScrollViewer.HorizontalOffset + position.X);
        }

        private void OnTabMouseLeave(object sender, MouseEventArgs e)
        {
        }



        private void TabSelected(object sender, SelectionChangedEventArgs e)
        {
            // Re-runs the scroll-into-view step for the newly selected tab; OnTabLoaded does not
            // read its event argument, so null is passed.
            OnTabLoaded(_tabsPanel, null);
        }

        /// <summary>
        /// Places the popup below the target with the two right edges aligned; for example, a popup
        /// 300 wide under a target 100 wide and 20 high goes to (-200, 20).
        /// </summary>
        private CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement placement1 =
                new CustomPopupPlacement(new Point(-popupSize.Width + targetSize.Width, targetSize.Height),
                                         PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { placement1 };
        }

        private void ProfilePreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            OnTabLoaded(_tabsPanel, null);
        }

        private void CommandAddPeripheryDeviceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts enabled, so adding is allowed when there is no selected profile or
            // instrument; otherwise it is allowed only while the instrument is disconnected.
            e.CanExecute = true;
            var profile = TcProfiles.SelectedItem as Profile.Profile;
            if (profile == null || profile.Instrument == null)
                return;
            e.CanExecute = !profile.Instrument.IsConnected;
        }

        private void CommandADdPeripheryDeviceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var profile = TcProfiles.SelectedItem as Profile.Profile;
            if (profile == null)
                return;
            // New entries default to a Moxa connection on port 4001, with address fields left
            // unset until a device is picked.
            profile.ExternalConnections.Add(new ConnectionParameters()
            {
                ConnectionType = ConnectionType.Moxa,
                Port = 4001
            });
        }

        private void CommandDeletePeripheryCanExeucute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts disabled, so deletion needs a selected profile whose instrument exists and is
            // not connected.
            e.CanExecute = false;
            var profile = TcProfiles.SelectedItem as Profile.Profile;
            if (profile == null || profile.Instrument == null)
                return;
            e.CanExecute = !profile.Instrument.IsConnected;
        }

        private void CommandDeletePeripheryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null) return;
            var connection = element.DataContext as ConnectionParameters;
            if (connection == null)
                return;
            var profile = TcProfiles.SelectedItem as Profile.Profile;
            if (profile == null)
                return;
            // The connection is removed only in the confirm callback; declining runs an empty
            // action.
            MessageHelper.Confirm(Properties.Resources.ConnectionPage_CommandDeletePeripheryConfirmation, Ph.P(connection),
                                  () => profile.ExternalConnections.Remove(connection), () => { }, null, 0);
        }

        /// <summary>
        /// Runs two discovery work items side by side, one for Moxa devices and one for Usr
        /// devices, and both append to Periphery, so the order of entries depends on timing.
        /// </summary>
        private void PeripherySearchPopupOpened(object sender, EventArgs e)
        {
            Periphery.Clear();
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                MoxaManager.Instance.Refresh();
                foreach (Moxa moxa in MoxaManager.Instance)
                {
                    Moxa localMoxa = moxa;
                    // The port and the loop copy are taken on the worker thread, so the Invoke
                    // lambda reads fixed values.
                    int port = moxa.GetOperationPort();
                    // Address packs the four IPv4 bytes with BitConverter.ToUInt32;
                    // PeripherySelectionChanged turns it back with new IPAddress, which reads the
                    // same byte order.
                    PanelThreadHelper.Invoke((() => Periphery.Add(new ConnectionParameters()
                    {
                        Address = BitConverter.ToUInt32(localMoxa.IpAddress.GetAddressBytes(), 0),
                        Port = port,
                        Serial = localMoxa.Name
                    })));
                }
            });
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                UsrManager.Instance.Refresh();
                // Waits 100 ms after Refresh before reading the device list.
                System.Threading.Thread.Sleep(100);
                foreach (Usr usr in UsrManager.Instance)
                {
                    Usr localUsr = usr;
                    int port = usr.Port;
                    PanelThreadHelper.Invoke((() => Periphery.Add(new ConnectionParameters()
                    {
                        Address = BitConverter.ToUInt32(localUsr.IpAddress.GetAddressBytes(), 0),
                        Port = port,
                        Serial = localUsr.Name
                    })));
                }
            });
        }

        private void PeripherySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copies the picked device's address and port into the connection bound to the changed
            // element, restarts the matching Moxa if one is found, and closes the popup held in
            // the element's Tag.
            if (e.AddedItems == null) return;
            ConnectionParameters item =
                e.AddedItems.OfType<ConnectionParameters>().FirstOrDefault();
            if (item == null)
                return;
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            ConnectionParameters connection = element.DataContext as ConnectionParameters;
            if (connection == null)
                return;
            connection.Address = item.Address;
            connection.Port = item.Port;
            // Restarts only a device that MoxaManager finds at the address just copied.
            Moxa moxa = MoxaManager.Instance.FindMoxa(new IPAddress(connection.Address));
            if (moxa != null)
            {
                moxa.Restart();
            }
            // The popup to close is read from the element's Tag; if Tag is not a Popup, it stays
            // open.
            System.Windows.Controls.Primitives.Popup popup = element.Tag as System.Windows.Controls.Primitives.Popup;
            if (popup == null) return;
            popup.IsOpen = false;
        }




        #endregion Methods 
    }
}

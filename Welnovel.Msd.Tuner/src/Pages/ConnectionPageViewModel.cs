/*
 * Lists the devices found by network discovery and opens or drops the global Msd connection.
 * Discovery runs on a background task, and each result is added on the UI thread into a list
 * sorted by Id. A generation counter makes results from superseded runs get ignored. After a
 * connect, or after each discovery result, HandleMessage marks the list entry whose address
 * matches the connected host.
 */
#region using

using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Tuner.Helpers;

#endregion

namespace Welnovel.Msd.Tuner.Pages
{
  #region Classes

  internal class ConnectionPageViewModel : NotifyPropertyChanged, ISubscriber<Communication.Msd>
  {

    #region Fields

    private readonly ObservableCollection<Communication.Connections.DiscoveryInfo> _infos = new ObservableCollection<Communication.Connections.DiscoveryInfo>();
    private Communication.Connections.DiscoveryInfo _selectedInfo;
    private Communication.Connections.DiscoveryInfo _choosenInfo;
    private string _hostname;
    /// <summary>
    /// Raised on each discovery start; callbacks compare it with the value they captured to detect
    /// they are stale.
    /// </summary>
    private int _discoveryGeneration;

    #endregion

    #region Constructors

    public ConnectionPageViewModel()
    {
      MessageAggregator.Subscribe<Communication.Msd>(this);

      // Subscribing comes first, so connection changes during the initial discovery already update
      // ChoosenInfo.
      OnDiscover(null);
    }

    #endregion

    #region Properties

    public ObservableCollection<Communication.Connections.DiscoveryInfo> Infos
    {
      get { return _infos; }
    }

    public Communication.Connections.DiscoveryInfo SelectedInfo
    {
      get { return _selectedInfo; }
      set { SetProperty(ref _selectedInfo, value); }
    }

    public Communication.Connections.DiscoveryInfo ChoosenInfo
    {
      get { return _choosenInfo; }
      set { SetProperty(ref _choosenInfo, value); }
    }

    public string LowerAddress
    {
      get { return Globals.TunerAppConfig.LowerAddress; }
      set { Globals.TunerAppConfig.LowerAddress = value; }
    }

    public string UpperAddress
    {
      get { return Globals.TunerAppConfig.UpperAddress; }
      set { Globals.TunerAppConfig.UpperAddress = value; }
    }

    #endregion

    #region Discover Routines

    public ICommand Discover
    {
      get { return new Command(OnDiscover); }
    }

    private void OnDiscover(object obj)
    {
      IPAddress lower, upper;
      // An empty or unparsable bound is passed on as null instead of failing the discovery.
      if (!IPAddress.TryParse(LowerAddress, out lower)) {
        lower = null;
      }
      if (!IPAddress.TryParse(UpperAddress, out upper)) {
        upper = null;
      }

      Infos.Clear();
      var generation = ++_discoveryGeneration;

      Task.Factory.StartNew(() => Communication.Connections.Discovery.Run(2000, lower, upper, info => {
        try {
          Wpf.Invoke(() => {
            // Results from an earlier discovery are ignored.
            if (generation != _discoveryGeneration) {
              return;
            }
            // The same device reported twice is kept only once, matched by Id.
            if (Infos.FirstOrDefault(item => item.Id == info.Id) != null) {
              return;
            }

            // Ordinal insertion keeps the list sorted: with Ids "A" and "C" present, a new "B"
            // stops at index 1 and goes between them.
            for (int index = 0; index < Infos.Count; ++index) {
              if (string.CompareOrdinal(Infos[index].Id, info.Id) >= 0) {
                Infos.Insert(index, info);
                return;
              }
            }
            Infos.Add(info);
          });
        }
        finally {
          // Runs after every result, even if adding it threw. It re-marks the connected device,
          // which may have only just appeared, and selects it if nothing is selected yet.
          Wpf.DoEvents(System.Windows.Threading.DispatcherPriority.Background);
          Wpf.Invoke(() => HandleMessage(Msd));
          if (SelectedInfo == null && ChoosenInfo != null) {
            SelectedInfo = ChoosenInfo;
          }
        }
      }));
    }

    #endregion

    #region Connect Routines

    private static Communication.Msd Msd
    {
      get { return Globals.Msd; }
      set { Globals.Msd = value; }
    }

    public ICommand Connect
    {
      get { return new Command(OnConnect); }
    }

    private void OnConnect(object obj)
    {
      if (!Globals.CanDiscardTune()) {
        return;
      }

      ConnectionInfo connectionInfo;

      // With no selection, or with a modifier key held, the user types the address by hand.
      if (SelectedInfo == null || Keyboard.Modifiers != ModifierKeys.None) {
        // The prompt is prefilled with the selected device's address, or else the current
        // connection's host, but only when nothing was typed before.
        if (string.IsNullOrEmpty(_hostname)) {
          if (SelectedInfo != null) {
            _hostname = SelectedInfo.Address.ToString();
          }
          else if (Msd != null) {
            _hostname = Msd.ConnectionInfo.Hostname;
          }
        }
        if (!InputBox.QueryText(Properties.Resources.Cmd_Connect, Properties.Resources.Msg_EnterIpAddress, ref _hostname)) {
          return;
        }
        if (string.IsNullOrEmpty(_hostname)) {
          return;
        }
        connectionInfo = new ConnectionInfo(_hostname, 5300);
      }
      else {
        connectionInfo = new ConnectionInfo(SelectedInfo, 5300);
      }

      // The old connection is cleared first, so if the constructor throws, no connection remains
      // rather than the previous one.
      Msd = null;

      try {
        Msd = new Communication.Msd(connectionInfo);
      }
      catch (System.Exception ex) {
        Wpf.ShowMessageBox(ex.Message, MessageBoxImage.Hand, MessageBoxButton.OK);
      }
    }

    public ICommand Disconnect
    {
      // Enabled only while a connection exists.
      get { return new Command(OnDisconnect, obj => Msd != null); }
    }

    private static void OnDisconnect(object obj)
    {
      if (Globals.CanDiscardTune()) {
        Msd = null;
      }
    }

    #endregion

    #region IConsumer

    /// <summary>
    /// Compares the device address text with the connection's hostname. A null msd sets ChoosenInfo
    /// to null, and so does a host typed in a different form than the address prints.
    /// </summary>
    public void HandleMessage(Communication.Msd msd, object topic = null)
    {
      var hostname = msd == null ? null : msd.ConnectionInfo.Hostname;
      ChoosenInfo = Infos.FirstOrDefault(info => info.Address.ToString() == hostname);
    }

    #endregion
  }

  #endregion
}

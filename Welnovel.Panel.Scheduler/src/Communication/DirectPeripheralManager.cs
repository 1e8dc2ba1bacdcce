/*
 * Keeps one communication client per entry of an observable collection of connection parameters,
 * and creates or removes clients as that collection changes. When a client connects, the manager
 * either binds it straight to the plugin named by its PluginId or probes it. Probing sends plugin
 * requests and accumulates the reply bytes until a direct-connected plugin's CheckSupport accepts
 * them. Binding asks the factory for a device, initializes its master and channel, and records the
 * pair in _devices (keyed by client) and _devs (exposed as Devices). After binding the manager
 * ignores that client's data. DevicesCollectionChanged is raised on binding, release and
 * disconnect.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Scheduler.Communication
{
  /// <summary>
  /// 管理直接与周边通讯的设备集合
  /// </summary>
  public class DirectPeripheralManager : IPeripheralDeviceManager, IDisposable
  {
    /// <summary>
    /// Clients for the existing entries are built here but not opened; Connect opens them.
    /// </summary>
    public DirectPeripheralManager(ObservableCollection<ConnectionParameters> connections, IPeripheralSupport instrument, PeripheralDeviceFactory deviceFactory)
    {
      _instrument = instrument;
      _deviceFactory = deviceFactory;
      connections.ProcessAll(c => CreateClient(c));
      connections.CollectionChanged += ConnectionsCollectionChanged;
    }

    /// <summary>
    /// 连接集合变更
    /// </summary>
    private void ConnectionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Removals run before additions, so a replaced entry has its old client released before the
      // new one is created.
      if (e.OldItems != null)
      {
        foreach (var client in e.OldItems.OfType<ConnectionParameters>())
        {
          RemoveClient(client);
        }
      }
      if (e.NewItems != null)
      {
        foreach (var item in e.NewItems.OfType<ConnectionParameters>())
        {
          CreateClient(item);
        }
      }
    }

    /// <summary>
    /// 连接端口
    /// </summary>
    public void Connect()
    {
      // Runs on a worker thread; the lock keeps concurrent Connect calls from rebuilding the same
      // clients at once.
      PanelThreadHelper.QueueUserWorkItem(() =>
      {
        lock (_connections)
        {
          // Takes entries with no plugin yet, or whose plugin is a loaded direct-connected one.
          // ToArray snapshots them because the loop removes and adds keys.
          foreach (var item in _connections.Where(c => string.IsNullOrEmpty(c.Value.PluginId) || PeripheralPluginManager.Instance.Plugins.OfType<IDirectConnectedPlugin>().Any(p => p.Id == c.Value.PluginId)).ToArray())
          {
            item.Key.Close();
            // The device is kept: the factory hands it back for this connection and it is bound to
            // the new client.
            ReleaseDevice(item.Key, false);
            // The old client is dropped and a fresh one is built from the same parameters. For
            // TCP, the Moxa at that IP is switched to RealCom after opening.
            _connections.TryRemove(item.Key, out var _);
            var client = CreateClient(item.Value);
            _connections[client] = item.Value;
            client.Open();
            if (client is ClientTcp c)
              PrepareMoxa(c.Ip);
          }
        }
      });
    }

    /// <summary>
    /// Builds the client and registers it in _connections with all handlers attached; opening is
    /// left to the caller. COM settings are fixed apart from the port number, so ComPort 3 becomes
    /// "COM3". An unknown type throws.
    /// </summary>
    private Client CreateClient(ConnectionParameters connection)
    {
      Client client;
      switch (connection.ConnectionType)
      {
        case ConnectionType.TCP:
          client = new ClientTcp(client1 => { });
          ((ClientTcp)client).Ip = new IPAddress((long)connection.Address);
          ((ClientTcp)client).Port = connection.Port;
          break;
        case ConnectionType.COM:
          client = new ClientCom
          {
            Port = $"COM{connection.ComPort}",
            BaudRate = 9600,
            HandShake = System.IO.Ports.Handshake.RequestToSend
          };
          ((ClientCom)client).Cts = connection.Cts;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
      _connections[client] = connection;

      client.DataReceivedEx += ClientDataReceived;
      client.Connected += ClientConnected;
      client.Disconnected += ClientDisconnected;
      client.ConnectionFailed += ClientFailed;
      return client;
    }

    private void RemoveClient(ConnectionParameters connection)
    {
      // Lookup is by the parameters' Equals; a default pair has a null Key, which means no client
      // was found.
      var pair = _connections.FirstOrDefault(p => Equals(p.Value, connection));
      if (pair.Key == null)
        return;
      pair.Key.DataReceivedEx -= ClientDataReceived;
      pair.Key.Connected -= ClientConnected;
      pair.Key.Disconnected -= ClientDisconnected;
      pair.Key.ConnectionFailed -= ClientFailed;
      pair.Key.Close();
      // Disposes the device because the connection is gone for good, unlike Connect, which passes
      // false.
      ReleaseDevice(pair.Key, true);
      _connections.TryRemove(pair.Key, out ConnectionParameters _);
    }

    private void ReleaseDevice(Client client, bool dispose)
    {
      // A client with no bound device leaves everything untouched and raises no event.
      if (!_devices.TryRemove(client, out var device))
        return;
      _devs.RemoveAll(p => p.Key == device);
      if (dispose)
        device.Dispose();
      RaiseDevicesCollectionChanged(this);
    }

    private void ClientFailed(object sender, EventArgs e)
    {
      if (!(sender is Client client))
        return;
      EventsLogger.Info(this, "Сбой подключения периферийного устройства {0}.", client);
    }

    private void PrepareMoxa(IPAddress ip)
    {
      // Does nothing when no Moxa has exactly this IP, and changes the mode only when it is not
      // already RealCom.
      var moxa = MoxaManagement.MoxaManager.Instance.FindMoxa(ip);
      if (moxa == null)
        return;
      if (!Equals(moxa.IpAddress, ip))
        return;

      //автомат нас не устраивает, используем реалный com
      if (moxa.GetOperationMode() == MoxaManagement.OperationMode.RealCom)
        return;

      EventsLogger.Info(this, "Меняю настройки МОХА OperationMode = ({1} {a9bdff1b-d68d-4b5c-8f51-a44bf59b6c32})", ip, MoxaManagement.OperationMode.RealCom);
      moxa.SetOperationMode(MoxaManagement.OperationMode.RealCom);
    }

    private void ClientDisconnected(object sender, EventArgs e)
    {
      if (!(sender is Client client))
        return;
      EventsLogger.Info(this, "Периферийное устройство {0} отключилось.", client);

      RaiseDevicesCollectionChanged(this);
    }

    private readonly IPeripheralSupport _instrument;
    private readonly PeripheralDeviceFactory _deviceFactory;
    private readonly ConcurrentDictionary<Client, byte[]> _initialBuffers = new ConcurrentDictionary<Client, byte[]>();

    private void ClientConnected(object sender, EventArgs e)
    {
      if (!(sender is Client client))
        return;
      // Each connect starts a new empty reply buffer, so probe bytes from earlier sessions are not
      // mixed in.
      _initialBuffers[client] = new byte[0];
      EventsLogger.Info(this, "Периферийное устройство {0} подключилось.", client);
      var connection = _connections[client];
      // A known, loaded plugin is bound without probing; its device is initialized only if it
      // supports IInitializablePeripheralDevice.
      if (!string.IsNullOrEmpty(connection.PluginId))
      {
        var plugin = PeripheralPluginManager.Instance[connection.PluginId];
        if (plugin != null)
        {
          (AssociatePlugin(client, plugin) as IInitializablePeripheralDevice)?.Initialize();
          return;
        }
      }

      SendRequests(client);

      RaiseDevicesCollectionChanged(this);
    }

    /// <summary>
    /// 发送交互请求以供插件监测设备
    /// </summary>
    private void SendRequests(Client client)
    {
      // The request list is built on the calling thread: one per interactive plugin, plus the
      // default Request.
      var requests = PeripheralPluginManager.Instance.Plugins.OfType<IInteractiveCheckSupportPeripheralPlugin>().Select(p => p.GetRequest(client.ToString())).ToList();

      requests.Add(Request);

      PanelThreadHelper.QueueUserWorkItem(() =>
      {
        // An already bound client gets a single request, from its own plugin or the default.
        if (_devices.TryGetValue(client, out IPeripheralDevice device))
        {
          var plugin = _devs.FirstOrDefault(d => d.Key == device).Value as IInteractiveCheckSupportPeripheralPlugin;
          SendRequest(client, plugin?.GetRequest(client.ToString()) ?? Request);
          return;
        }

        // Longest requests go first, one per second. The loop stops when the client drops or
        // ClientDataReceived has bound a device. For example, plugin requests of 8 and 5 bytes
        // plus the 5-byte default start with the 8-byte one.
        foreach(var request in requests.OrderByDescending(r => r.Length)) {
          if (!client.IsConnected)
            return;
          if (_devices.TryGetValue(client, out device))
            return;

          SendRequest(client, request);
          Thread.Sleep(1000);
        }
      });
    }

    private void SendRequest(Client client, byte[] request)
    {
      try
      {
        client.Write(request);
        EventsLogger.Info(this, "{0} <<< {1}", client, string.Join(" ", request.Select(b => b.ToString("X2"))));
      }
      catch (Exception exception)
      {
        EventsLogger.Error(this, exception, "{5b720a42-01f7-406e-b7cc-16adbac2cc6a}");
      }
    }


    private static readonly byte[] Request = new byte[] { 0xC0, 0x01, 0xF1, 0xE1, 0xc1 };
    private ConcurrentDictionary<Client, ManualResetEvent> _requestController = new ConcurrentDictionary<Client, ManualResetEvent>();
    private readonly ConcurrentDictionary<Client, ConnectionParameters> _connections = new ConcurrentDictionary<Client, ConnectionParameters>();
    /// <summary>
    /// The client-to-device map is the binding test used by probing and by data handling.
    /// </summary>
    private readonly ConcurrentDictionary<Client, IPeripheralDevice> _devices = new ConcurrentDictionary<Client, IPeripheralDevice>();
    /// <summary>
    /// Device-plugin pairs in binding order; Devices returns this list itself, not a copy.
    /// </summary>
    private readonly List<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>> _devs = new List<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>>();

    /// <summary>
    /// 客户端有数据可读
    /// </summary>
    private void ClientDataReceived(Client sender, Stream stream)
    {
      // Once a device is bound, the channel carries the client's data, so the manager stays out.
      if (_devices.TryGetValue(sender, out var _d))
        return;

      // The stream is rewound so that its full content is copied.
      stream.Position = 0;

      var data = new byte[stream.Length];
      stream.Read(data, 0, data.Length);
      EventsLogger.Info(this, "{0} >>> {1}", sender, string.Join(" ", data.Select(b => b.ToString("X2"))));
      _initialBuffers.TryGetValue(sender, out byte[] buf);
      // Replies are appended to what arrived since connect; 3 stored bytes plus 4 new give a
      // 7-byte buffer that every plugin checks again.
      data = buf != null ? buf.Concat(data).ToArray() : data;
      _initialBuffers[sender] = data;

      // The first plugin that accepts wins; a CheckSupport that throws counts as a rejection.
      var plugin = PeripheralPluginManager.Instance.Plugins.OfType<IDirectConnectedPlugin>().FirstOrDefault(p =>
      {
        try
        {
          return ((IPeripheralPlugin)p).CheckSupport(data);
        }
        catch
        {
          return false;
        }
      });
      if (plugin == null)
      {
        // Once more than 2000 unrecognized bytes have piled up, the client is closed instead of
        // probing forever.
        if (data.Length > 2000)
          sender.Close();
        return;
      }
      AssociatePlugin(sender, plugin);
    }

    private IPeripheralDevice AssociatePlugin(Client sender, IPeripheralPlugin plugin)
    {
      // Binding is idempotent per client: a second call only re-raises the event and returns the
      // existing device.
      if (_devices.TryGetValue(sender, out var d))
      {
        RaiseDevicesCollectionChanged(this);
        return d;
      }
      
      EventsLogger.Info(this, "Канал {0} передан плагину {1}", sender, plugin.Id);

      d = _deviceFactory[plugin, _connections[sender]];

      ((PeripheralMaster)d.Communication.Master).Initialize(_instrument, d);
      var parameters = _connections[sender];
      // Writing PluginId back into the parameters makes later connects bind directly to this
      // plugin instead of probing.
      parameters.PluginId = plugin.Id;
      ((DirectPeripheralChannel)d.Communication.Channel).Initialize(sender, parameters, new byte[0], plugin);

      _devices[sender] = d;
      _devs.Add(new KeyValuePair<IPeripheralDevice, IPeripheralPlugin>(d, plugin));

      RaiseDevicesCollectionChanged(this);

      return d;
    }

    /// <summary>
    /// 断开所有设备
    /// </summary>
    public void Disconnect()
    {
      // A failing Close is passed to the logging callback so that the remaining clients are still
      // closed.
      _connections.Keys.ProcessAll(c =>
      {
        c.Close();
      }, exception => EventsLogger.Error(this, exception, "{f3d924b6-7cf5-4e14-948e-e67ea41dbed9}"));
      Clear();
      RaiseDevicesCollectionChanged(this);
    }

    /// <summary>
    /// 清除所有设备
    /// </summary>
    public void Clear()
    {
      // Disposes every bound device without raising an event; Disconnect raises it afterwards.
      _devices.ProcessAll(d => d.Value.Dispose());
      _devices.Clear();
      _devs.Clear();
    }

    /// <summary>
    /// 销毁连接管理器，清除所有设备和客户端
    /// </summary>
    public void Dispose()
    {
      Disconnect();
      // After disconnecting, each client is removed so its handlers are detached before the final
      // clear.
      _connections.Values.ProcessAll(RemoveClient);
      Clear();
    }

    /// <summary>
    /// 设备与插件关联集合，设备为Key
    /// </summary>
    public IList<KeyValuePair<IPeripheralDevice, IPeripheralPlugin>> Devices => _devs;
    public event Action<IPeripheralDeviceManager> DevicesCollectionChanged;

    protected virtual void RaiseDevicesCollectionChanged(IPeripheralDeviceManager obj)
    {
      // Subscriber exceptions are not caught and reach whichever method raised the event.
      Action<IPeripheralDeviceManager> devicesChanged = this.DevicesCollectionChanged;
      if (devicesChanged == null)
        return;
      devicesChanged(obj);
    }
  }
}

/*
 * Wraps one communication client as a peripheral channel that a plugin's device talks through.
 * Initialize moves the event hookups from any previous client to the new one, pushes the initial
 * bytes to listeners and announces the connection state. From then on the client's data, connect,
 * disconnect and failure events are relayed as this channel's own events, and
 * Parameters.IsConnected is kept in step. SendData writes only while connected, and Reset closes
 * the client, may restart a matching Moxa by IP and then reopens the same client.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Communication;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.Helpers;

namespace Welnovel.Panel.Scheduler.Communication
{
  public class DirectPeripheralChannel : NotifyPropertyChanged, IDisconnectablePeripheralChannel, IPeripheralChannel
  {
    /// <summary>
    /// Current client; IsConnected, Name and Client are all read from it, so they change whenever
    /// Initialize swaps it.
    /// </summary>
    private Client _client;
    public ConnectionParameters Parameters;

    public void Initialize(Welnovel.Panel.Common.Communication.Client client, ConnectionParameters parameters, byte[] data, IPeripheralPlugin owner)
    {
      Owner = owner;
      Parameters = parameters;
      Parameters.IsConnected = client.IsConnected;
      Serial = parameters.Serial;
      // Handlers are taken off the previous client first, so a replaced client can no longer push
      // data or state changes through this channel.
      if (this._client != null)
      {
        this._client.DataReceived -= new ServerDataEventHandler(this.ClientDataReceived);
        this._client.DataReceived1 -= new Action<ArraySegment<byte>>(this.ClientDataReceived1);
        this._client.Connected -= new EventHandler(this.ClientConnected);
        this._client.Disconnected -= new EventHandler(this.ClientDisconnected);
        this._client.ConnectionFailed -= new EventHandler(this.ClientConnectionFailed);
        this._client.Disconnecting -= new EventHandler(this.ClientDisconnecting);
      }
      this._client = client;
      // The initial bytes are raised before the new client's handlers are attached, so listeners
      // get them ahead of anything relayed from the client's own events.
      this.RaiseDataReceived(data);
      if (this._client != null)
      {
        client.DataReceived += new ServerDataEventHandler(this.ClientDataReceived);
        client.DataReceived1 += new Action<ArraySegment<byte>>(this.ClientDataReceived1);
        client.Connected += new EventHandler(this.ClientConnected);
        client.Disconnected += new EventHandler(this.ClientDisconnected);
        client.ConnectionFailed += new EventHandler(this.ClientConnectionFailed);
        client.Disconnecting += new EventHandler(this.ClientDisconnecting);
      }
      // The state comes from the new client; the notification lists the three properties that
      // depend on _client.
      this.RaiseConnectedStateChanged(this, this.IsConnected);
      this.RaisePropertyChanged(new[] { "IsConnected", "Name", "Client" });
    }

    /// <summary>
    /// 序列号
    /// </summary>
    public string Serial
    {
      get => _serial;
      set => SetProperty(ref _serial, value, SerialPropertyName);
    }

    public const string SerialPropertyName = "Serial";
    private string _serial;

    /// <summary>
    /// Relays the client's segment to DataReceived1 as it arrives, with no buffering.
    /// </summary>
    private void ClientDataReceived1(ArraySegment<byte> data)
    {
      Action<ArraySegment<byte>> dataReceived1 = this.DataReceived1;
      if (dataReceived1 == null)
        return;
      dataReceived1(data);
    }

    private void ClientConnectionFailed(object sender, EventArgs e)
    {
      this.RaiseConnectedStateChanged(this, this.IsConnected);
      this.RaisePropertyChanged(new[] { "IsConnected" });
    }

    private void ClientDisconnecting(object sender, EventArgs e)
    {
      try
      {
        this.RaiseDisconnecting(this);
      }
      catch (Exception ex)
      {
        // A failing Disconnecting handler is logged and swallowed, so the client's disconnect
        // sequence continues.
        EventsLogger.Error(this, ex, "{6777483d-6891-4bbe-9e94-6adf182de307}");
      }
    }

    private void ClientDisconnected(object sender, EventArgs e)
    {
      PanelLog.InfoMessage("Устройство {0} - {1} отключилось", Owner.Name, _client.ToString());
      // Keeps the shared connection parameters in step with the client; the same happens on
      // connect.
      Parameters.IsConnected = false;
      this.RaiseConnectedStateChanged(this, this.IsConnected);
      this.RaisePropertyChanged(new[] { "IsConnected" });
    }

    private void ClientConnected(object sender, EventArgs e)
    {
      PanelLog.InfoMessage("Устройство {0} - {1} подключилось", Owner.Name, _client.ToString());
      Parameters.IsConnected = true;
      this.RaiseConnectedStateChanged(this, this.IsConnected);
      this.RaisePropertyChanged(new[] { "IsConnected" });
    }

    private void ClientDataReceived(Stream stream)
    {
      // Sizes the array by the stream's Length and sends it through RaiseDataReceived, so handler
      // exceptions are logged there.
      var numArray = new byte[stream.Length];
      stream.Read(numArray, 0, numArray.Length);
      this.RaiseDataReceived(numArray);
    }

    public event Action<byte[]> DataReceived;

    public event Action<ArraySegment<byte>> DataReceived1;

    public void SendData(byte[] data)
    {
      Client client = this._client;
      // With no client or no connection the data is silently dropped.
      if (client == null || !client.IsConnected)
        return;
      this._client.Write(data);
    }

    public int GetInletsCount()
    {
      // Fixed answer: this channel exposes one inlet and one start channel.
      return 1;
    }

    public int GetStartChannelsCount()
    {
      return 1;
    }

    public bool IsConnected => this._client != null && this._client.IsConnected;

    public string Name => this._client?.ToString();

    public event Action<IPeripheralChannel, bool> ConnectedStateChanged;

    public IPeripheralPlugin Owner { get; private set; }

    public event Action<IPeripheralChannel> Disconnecting;

    protected virtual void RaiseDisconnecting(IPeripheralChannel obj)
    {
      Action<IPeripheralChannel> disconnecting = this.Disconnecting;
      if (disconnecting == null)
        return;
      disconnecting(obj);
    }

    public void Reset()
    {
      EventsLogger.Info(this, "Выполняю переподключение по запросу плагина");
      Client client = this._client;
      if (client == null)
        return;
      // Order matters: close first, then possibly restart the Moxa, then reopen the same client
      // object.
      client.Close();
      this.PrepareConnection(this._client);
      this._client.Open();
    }

    private void PrepareConnection(Client abstractClient)
    {
      // Only TCP clients can sit behind a Moxa; for other kinds Reset just closes and reopens.
      if (!(abstractClient is ClientTcp clientTcp))
        return;
      // The device list is refreshed before the search so the lookup by the client's IP sees
      // current entries.
      MoxaManagement.MoxaManager.Instance.Refresh();
      MoxaManagement.Moxa moxa = (MoxaManagement.MoxaManager.Instance).FirstOrDefault(m => object.Equals(m.IpAddress, clientTcp.Ip));
      if (moxa == null)
        return;
      IPAddress ipAddress = moxa.IpAddress;
      if (!object.Equals(ipAddress, clientTcp.Ip))
        return;
      moxa.Restart();
      EventsLogger.Info(this, "Перезагрузка МОХи {0}", clientTcp.Ip);
    }

    protected virtual void RaiseDataReceived(byte[] obj)
    {
      Action<byte[]> dataReceived = this.DataReceived;
      if (dataReceived == null)
        return;
      // Subscriber exceptions are logged here rather than thrown back into the client's receive
      // path or into Initialize.
      try
      {
        dataReceived(obj);
      }
      catch (Exception ex)
      {
        EventsLogger.Error(this, ex, "{1b2df9af-6791-408e-a722-1250351e52f7}");
      }
    }

    protected virtual void RaiseConnectedStateChanged(IPeripheralChannel arg1, bool arg2)
    {
      // Unlike data delivery, exceptions from state-change handlers are not caught and reach the
      // caller.
      Action<IPeripheralChannel, bool> stateChanged = this.ConnectedStateChanged;
      if (stateChanged == null)
        return;
      stateChanged(arg1, arg2);
    }


    public Client Client => _client;
  }
}

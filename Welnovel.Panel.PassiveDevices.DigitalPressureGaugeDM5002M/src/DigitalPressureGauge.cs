/*
 * Polls a pressure gauge over a passive-device channel and publishes the measured value. Init
 * subscribes to the channel's events and builds the flat parameter set. Each connect resets the
 * frame processor and starts a background loop that writes the fixed request every second while
 * the channel stays connected. Incoming bytes go to PgFrameProcessor, which calls PacketReaded for
 * each 19-byte frame. The decoded float is stored in Pressure, which raises a change notification.
 */
using System;
using System.Linq;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.PassiveDevices.Common;

namespace Welnovel.Panel.PassiveDevices.DigitalPressureGaugeDM5002M
{
  class DigitalPressureGauge : NotifyPropertyChanged, IPassiveDevice, IDisposable
  {
    private IPassiveDeviceChannel _channel;
    FlatParams<byte> _flatParams;

    /// <summary>
    /// Written unchanged as the poll request on each pass of Work.
    /// </summary>
    private Byte[] RequestSequence = {0xff, 0xff, 0xff, 0x82, 0xff, 0xff, 0xff, 0xff, 0x01, 0x01, 0x00, 0x82};

    public const String PressurePropertyName = "Pressure";
    private Single _pressure;
    [MeasuredParameter(Alias = PressurePropertyName)]
    public Single Pressure
    {
      get => _pressure;
      set
      {
        _pressure = value;
        RaisePropertyChanged(PressurePropertyName);
      }
    }

    private readonly PgFrameProcessor _frameProcessor;

    public DigitalPressureGauge()
    { 
      _frameProcessor = new PgFrameProcessor();
      // Set before any data can arrive, because Read invokes this callback for every complete
      // frame.
      _frameProcessor.PacketReaded = PacketReaded;
    }
    //Ответ (код команды 86 + фактические данные)

    private void PacketReaded(ArraySegment<Byte> obj)
    {
      // обработка выполненного пакета
      Byte[] bytes = obj
        //Обращение уровня давления: начинать с 15-ого байта (data_14), расстановка высоко-низких бит байтов: 19-14 (data_18~data_14)=5
        .Array.Skip(14)
        //Данные (если имеются) (data_X) имеет пять байтов, выберите первые четыре байта
        .Take(4)
        //Расстановка высоко-низких бит байтов: 18-15 (data_17~data_14)=4
        .Reverse().ToArray();

      // Bytes 14..17 are reversed before conversion. For example, 41 20 00 00 becomes 00 00 20 41,
      // which ToSingle reads as 10.0 on a little-endian host. The frame segment always starts at
      // offset 0, so reading from obj.Array directly is consistent with it.
      Single bb = BitConverter.ToSingle(bytes, 0);
      Pressure = bb;
    }


    public void Dispose()
    { }

    public void Init(IPassiveDeviceChannel channel)
    {
      // Detaching from a previous channel keeps a repeated Init from handling each event twice.
      if (_channel != null)
      {
        _channel.Connected -= ChannelConnected;
        _channel.Disconnected -= ChannelDisconnected;
        _channel.DataRecveived -= ChannelDataReceived;
      }
      _channel = channel;
      _channel.Connected += ChannelConnected;
      _channel.Disconnected += ChannelDisconnected;
      _channel.DataRecveived += ChannelDataReceived;

      _flatParams = new FlatParams<Byte>(this, _channel.Instrument);
    }

    private void ChannelDataReceived(ArraySegment<byte> obj)
    {
      _frameProcessor.Read(obj);

    }

    private void ChannelDisconnected()
    {
    }

    private void ChannelConnected()
    {
      // Drops any partial frame left over from before the reconnect.
      _frameProcessor.Reset();

      PanelThreadHelper.QueueUserWorkItem(Work);
    }

    private void Work()
    {
      // IsConnected is checked before each write, so the loop ends within about a second of
      // disconnection.
      while (_channel.IsConnected)
      {
        _channel.WriteData(new ArraySegment<byte>(RequestSequence));
        Thread.Sleep(1000);
      }
    }
  }
}

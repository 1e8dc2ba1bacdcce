/*
 * Builds the stream-tap devices for one channel from its stream-taps state packet. The constructor
 * stamps the channel on the method and state packets and subscribes to the state packet's Updated.
 * An update whose flags differ from the recorded ones removes the existing devices and adds new
 * ones: one switching tap per method-packet tap entry, plus a valves device and a sampling valve
 * on non-transmitter device types. Dispose removes whatever was added and drops the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
   internal class StreamTapsProcessor : IDisposable
   {
      private readonly Instrument _instrument;
      private readonly byte _channel;
      private readonly StreamTapsMethodPacket _methodPacket;
      private readonly StreamTapsStatePacket _statePacket;
      private readonly ConfigPacket _configPacket;
      private readonly Pm2DeviceType _deviceType;
      private readonly StatePacket _instrumentStatePacket;
      /// <summary>
      /// Stays null for ModK7000Transmitter, since only the other branch assigns it.
      /// </summary>
      private StreamSamplingValve _samplingValve;
      /// <summary>
      /// One tap device per entry of _methodPacket.Taps, numbered from 1.
      /// </summary>
      private readonly List<StreamSwitchingTap> _switchingTaps = new List<StreamSwitchingTap>();

      private StreamValves _streamValves;
      /// <summary>
      /// Null until the first update, so the first comparison with the packet flags never matches
      /// and the build always runs.
      /// </summary>
      private StreamTapsFlags? _currentFlags;

      public StreamTapsProcessor(Instrument instrument, byte channel,
         StreamTapsMethodPacket methodPacket,
         StreamTapsStatePacket statePacket,
         ConfigPacket configPacket,
         Pm2DeviceType deviceType,
         StatePacket instrumentStatePacket
      )
      {
         _instrument = instrument;
         _channel = channel;
         _methodPacket = methodPacket;
         _statePacket = statePacket;
         _configPacket = configPacket;
         _deviceType = deviceType;
         _instrumentStatePacket = instrumentStatePacket;
         _methodPacket.Channel = channel;
         _statePacket.Channel = channel;

         _statePacket.Updated += StatePacketUpdated;
      }

      public StreamTapsFlags StreamTapsFlags
      {
         get { return _statePacket.Flags; }
      }

      /// <summary>
      /// The handler unsubscribes itself in finally, so devices are built at most once. This holds
      /// even if an exception is thrown.
      /// </summary>
      private void StatePacketUpdated(object sender, EventArgs e)
      {
         try
         {
            // обновляем (переключаем) дополнительные мувабл задевайсы только в том случае, если изменились флаги
            if (StreamTapsFlags == _currentFlags)
               return;

            _currentFlags = StreamTapsFlags.SwitchingTap1Present;

            // убираем устройства, чтобы вернуть их мувабл позиции при создании новых
            if (_deviceType != Pm2DeviceType.ModK7000Transmitter)
            {
               if (_streamValves != null)
               {
                  _instrument.RemoveDevice(_streamValves);
               }

               // AddDevice receives a factory and returns the device, which is kept so a later
               // rebuild or Dispose can remove it.
               _streamValves = _instrument.AddDevice(() => new StreamValves(_instrument, _methodPacket, _statePacket));

               if (_samplingValve != null)
               {
                  _instrument.RemoveDevice(_samplingValve);
               }

               _samplingValve = _instrument.AddDevice(() => new StreamSamplingValve(
                  _instrument, 1, _channel,
                  _methodPacket,
                  _statePacket,
                  _configPacket
                  ));
            }

            _switchingTaps.ProcessAll(
               st => _instrument.RemoveDevice(st), null);

            for (int index = 0; index < _methodPacket.Taps.Length; index++)
            {
               // Each closure captures its own copy of the index, so every factory builds the
               // number for its own entry even if AddDevice runs it later.
               int i = index;
               // Each tap receives this channel's taps state packet as tapsStatePacket and the
               // instrument-wide StatePacket as statePacket, which supplies positions and
               // IsTransmitter.
               var switchingTap = _instrument.AddDevice(() =>
                  new StreamSwitchingTap(_instrument, i + 1,
                                    _methodPacket,
                                    _statePacket,
                                    _instrumentStatePacket));
               _switchingTaps.Add(switchingTap);
            }
         }
         finally
         {
            _statePacket.Updated -= StatePacketUpdated;
         }
      }

      public IEnumerable<IPacket<byte>> Packets
      {
         get
         {
            yield break;
         }
      }

      /// <summary>
      /// Removes the sampling valve, all switching taps in one call and the valves device, then
      /// empties the list. It also unsubscribes, which covers the case where no update ever
      /// arrived.
      /// </summary>
      public void Dispose()
      {
         _instrument.RemoveDevice(_samplingValve);
         _instrument.RemoveDevice(_switchingTaps.OfType<IDevice<byte>>().ToArray());
         _instrument.RemoveDevice(_streamValves);
         _switchingTaps.Clear();
         _statePacket.Updated -= StatePacketUpdated;
      }
   }
}

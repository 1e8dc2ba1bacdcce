/*
 * A device that holds both digital and analog channels behind one E12 connection. Create builds
 * the channel list, and each added channel is linked back to this device. The E12 recomputes its
 * channel counts from that list on every call. Two thread timers poll the hardware: every 100 ms
 * the digital inputs are copied into the digital channels, and every 2 s each refreshable channel
 * re-reads itself. When the E12 connects, each channel with a provider receives that provider's
 * current data item.
 */
namespace Welnovel.AnalogTransmitter
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Xml.Serialization;

    using Welnovel.AnalogTransmitter.Connection;
    using Welnovel.AnalogTransmitter.Helpers;
    using Welnovel.Converter.Logger;
    using Welnovel.Panel.Common.Helpers;
    using Welnovel.Panel.Common.Primitives.Helpers;

    /// <summary>
    /// XmlInclude lets XML serialization of the ChannelBase collection handle both channel
    /// subclasses.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DigitalDeviceChannel))]
    [XmlInclude(typeof(AnalogDeviceChannel))]
    public class HybridDevice : DeviceBase, IE12Device
    {
        private readonly E12 _e12;

        private readonly System.Threading.Timer _inputTimer;

        private readonly System.Threading.Timer _statusTimer;

        private readonly ObservableCollection<ChannelBase> _channels = new ObservableCollection<ChannelBase>();

        /// <summary>
        /// Private, so code builds instances through Create.
        /// </summary>
        private HybridDevice()
        {
            // Subscribed before any channel is added, so the channels that Create adds are already
            // linked to this device.
            _channels.CollectionChanged += ChannelsCollectionChanged;
            // Both digital counts come from the DigitalDeviceChannel entries and both analog
            // counts from the AnalogDeviceChannel entries; the byte cast wraps, so 256 channels
            // would read as 0.
            _e12 = new E12(
                () => (byte)_channels.OfType<DigitalDeviceChannel>().Count(),
                () => (byte)_channels.OfType<DigitalDeviceChannel>().Count(),
                () => (byte)_channels.OfType<AnalogDeviceChannel>().Count(),
                () => (byte)_channels.OfType<AnalogDeviceChannel>().Count());
            _e12.Connected += Connected;

            // Both timers start at once, the input one every 100 ms and the status one every 2000
            // ms; their callbacks return early until the E12 is connected.
            _inputTimer = PanelThreadHelper.CreateTimer(UpdateInputStatus);
            _inputTimer.Change(0, 100);

            _statusTimer = PanelThreadHelper.CreateTimer(UpdateStatus);
            _statusTimer.Change(0, 2000);
        }

        private void Connected(object sender, EventArgs e)
        {
            // Channels without a provider are skipped; each of the others gets its provider's
            // current data item as its last value.
            _channels.Where(ch => ch.Provider != null).ProcessAll(ch => ch.SetLastValue(ch.Provider.GetDataItem()));
        }

        private void ChannelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled; removed channels keep their Device and DeviceId.
            if (e.NewItems == null)
            {
                return;
            }

            foreach (DigitalDeviceChannel channel in e.NewItems.OfType<DigitalDeviceChannel>())
            {
                channel.Device = this;
                channel.DeviceId = Id;
            }

            foreach (AnalogDeviceChannel channel in e.NewItems.OfType<AnalogDeviceChannel>())
            {
                channel.Device = this;
                channel.DeviceId = Id;
            }
        }

        public static HybridDevice Create(MoxaType type, byte analogChannelsCount, byte digitalChannelsCount)
        {
            // Type is set before channels are added. Digital channels come first in the list and
            // each kind is numbered from 0, so Create(t, 2, 3) gives digital 0, 1, 2, then analog
            // 0, 1.
            var device = new HybridDevice { Type = type };
            for (int i = 0; i < digitalChannelsCount; i++)
            {
                device._channels.Add(new DigitalDeviceChannel() { Number = i });
            }
            for (int i = 0; i < analogChannelsCount; i++)
            {
                device._channels.Add(new AnalogDeviceChannel() { Number = i });
            }

            return device;
        }

        private void UpdateStatus()
        {
            try
            {
                if (!_e12.IsConnected)
                {
                    return;
                }

                // Only channels implementing IRefreshableChannel are polled; one that throws ends
                // this pass, and the error is logged.
                foreach (IRefreshableChannel channel in _channels.OfType<IRefreshableChannel>())
                {
                    channel.Refresh();
                }
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{7E620557-6586-4A4F-BBA2-8D260DD5BEBB}");
            }
        }

        private void UpdateInputStatus()
        {
            try
            {
                if (!_e12.IsConnected)
                {
                    return;
                }

                // status holds one entry per digital channel counted during the E12 call, and
                // entries are matched to channels by their order in the collection, not by Number.
                bool[] status = _e12.GetDigitalInputSatus();

                var digitalChannels = _channels.OfType<DigitalDeviceChannel>().ToArray();
                for (int i = 0; i < digitalChannels.Length; i++)
                {
                    digitalChannels[i].DigInput = status[i];
                }
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{AA63186F-FC01-409A-A0CF-0555885E7822}");
            }
        }

        public override void Dispose()
        {
            // A failure in Close or in the first timer disposal skips the rest of the try block,
            // but ReleaseProviders still runs.
            try
            {
                _e12.Close();
                _inputTimer.Dispose();
                _statusTimer.Dispose();
            }
            catch (Exception e)
            {
                EventsLogger.Error(this, e, "{3C9AB7A5-CE26-4DB5-AFE7-CF43898A4385}");
            }

            ReleaseProviders();
        }

        public override string Ip
        {
            get { return _e12.IpAddressAsString; }
            set
            {
                _e12.IpAddressAsString = value;
                RaisePropertyChanged("Ip");
            }
        }

        public override string Password
        {
            get { return _e12.Password; }
            set
            {
                _e12.Password = value;
                RaisePropertyChanged("Password");
            }
        }

        public override IConnection Connection
        {
            get { return _e12; }
        }

        public override ChannelBase[] ChannelsBase
        {
            // Returns a fresh array snapshot on each read.
            get { return Channels.ToArray(); }
        }

        /// <summary>
        /// Explicit implementation: the E12 is reachable only through an IE12Device reference.
        /// </summary>
        E12 IE12Device.E12
        {
            get { return _e12; }
        }

        public ObservableCollection<ChannelBase> Channels
        {
            get { return _channels; }
        }
    }
}

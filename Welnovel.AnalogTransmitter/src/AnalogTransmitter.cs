namespace Welnovel.AnalogTransmitter
{
    using Helpers;


    using Panel.Common.Helpers;
    using Panel.Common.Primitives.Helpers;
    using MessageHelper = Welnovel.AnalogTransmitter.Helpers.MessageHelper;

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Контроллер
    /// </summary>
    [Serializable]
    public class AnalogTransmitter : INotifyPropertyChanged
    {
        /// <summary>
        /// Period of the connection check in milliseconds (10 seconds).
        /// </summary>
        const int CheckConnectionsInterval = 10000;

        /// <summary>
        /// Устройства
        /// </summary>
        private readonly ObservableCollection<DeviceBase> _devices = new ObservableCollection<DeviceBase>();

        internal AnalogTransmitter()
        {
            // A due time of 0 runs the first check at once, then every CheckConnectionsInterval
            // ms; the timer reference is not kept in a field.
            PanelThreadHelper.CreateTimer(CheckConnections).Change(0, CheckConnectionsInterval);
            
        }

        internal void Initialize()
        {
            // Only channels of AnalogDevice entries that already have a provider are started here;
            // digital devices' channels are not visited.
            foreach (var analogDevice in
                Devices.OfType<AnalogDevice>()
                       .SelectMany(analogDevice => analogDevice.Channels).Where(ch => ch.Provider!=null))
            {
                analogDevice.Provider.Initialize();
            }
        }

        private void CheckConnections()
        {
            // Any null entry or any device whose Connection reports not connected triggers the
            // broadcast; an empty list passes, because All returns true on an empty sequence.
            if(!_devices.All(d => d != null && d.Connection.IsConnected))
            {
                MessageHelper.SendBroadcastMessage("WM_TransmitterConnectionError",IntPtr.Zero,IntPtr.Zero);
            }
        }

        /// <summary>
        /// Устройства
        /// </summary>
        public ObservableCollection<DeviceBase> Devices
        {
            get { return _devices; }
        }

        /// <summary>
        /// Изменение свойств
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }

}

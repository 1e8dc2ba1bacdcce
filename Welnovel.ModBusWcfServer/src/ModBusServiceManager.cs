using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.ServiceModel;
using Welnovel.Converter.Logger;
using Welnovel.ModBus;
using Welnovel.ModBus.Helpers;
using Welnovel.ModBus.Slave.ModBusServiceReference;
using Welnovel.Wcf;

namespace Welnovel.ModBusWcfServer
{
    /// <summary>
    /// The ModBus slave server of the ModBus service: masters reach it over TCP (ModBus TCP or RTU
    /// framing, Welnovel.ModBus), programs register their device numbers with it over WCF
    /// ("ModBusService", the contract of Welnovel.ModBus.Slave), and each request of a master goes
    /// to the callback of the program registered under the request's device number.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class ModBusServiceManager : IModBusService, IDisposable
    {
        public const string ServiceName = "ModBusService";

        private delegate void DeviceCall(IModBusServiceCallback callback, ref ModBusWcfEventArgs e);

        private class Device
        {
            public string Id;
            public IModBusServiceCallback Callback;
        }

        private static readonly Lazy<ModBusServiceManager> LazyInstance =
            new Lazy<ModBusServiceManager>(() => new ModBusServiceManager(CreateServer()));

        private readonly ConcurrentDictionary<int, Device> _devices = new ConcurrentDictionary<int, Device>();
        private readonly ModBus.ModBus _modBus;
        private readonly WcfServer<IModBusService, ModBusServiceManager> _wcfServer;

        public static ModBusServiceManager Instance => LazyInstance.Value;

        public ModBusServiceManager(Server server)
        {
            _modBus = new ModBus.ModBus(server);
            _modBus.OnReadCoils += (s, e) => Forward(e, (IModBusServiceCallback c, ref ModBusWcfEventArgs a) => c.ReadCoils(ref a));
            _modBus.OnReadInputStatus += (s, e) => Forward(e, (IModBusServiceCallback c, ref ModBusWcfEventArgs a) => c.ReadInputStatus(ref a));
            _modBus.OnReadHoldingRegisters += (s, e) => Forward(e, (IModBusServiceCallback c, ref ModBusWcfEventArgs a) => c.ReadHoldingRegisters(ref a));
            _modBus.OnReadInputRegisters += (s, e) => Forward(e, (IModBusServiceCallback c, ref ModBusWcfEventArgs a) => c.ReadInputRegisters(ref a));
            _modBus.OnWriteSingleCoil += (s, e) => Forward(e, (IModBusServiceCallback c, ref ModBusWcfEventArgs a) => c.WriteSingleCoil(ref a));
            _modBus.OnWriteSingleRegister += (s, e) => Forward(e, (IModBusServiceCallback c, ref ModBusWcfEventArgs a) => c.WriteSingleRegister(ref a));
            _modBus.OnWriteMultipleCoils += (s, e) => Forward(e, (IModBusServiceCallback c, ref ModBusWcfEventArgs a) => c.WriteMultipleCoils(ref a));
            _modBus.OnWriteMultipleRegisters += (s, e) => Forward(e, (IModBusServiceCallback c, ref ModBusWcfEventArgs a) => c.WriteMultipleRegisters(ref a));

            _wcfServer = new WcfServer<IModBusService, ModBusServiceManager>(this, ServiceName);
        }

        /// <summary>
        /// The address and port masters connect to: appSettings "ModBusIp" and "ModBusPort" of the
        /// service's configuration, else the defaults of Server.
        /// </summary>
        private static Server CreateServer()
        {
            var server = new Server();
            var ip = ConfigurationManager.AppSettings["ModBusIp"];
            var port = ConfigurationManager.AppSettings["ModBusPort"];
            if (!string.IsNullOrEmpty(ip))
                server.Ip = IPAddress.Parse(ip);
            if (!string.IsNullOrEmpty(port))
                server.Port = int.Parse(port);
            return server;
        }

        bool IModBusService.RegisterDevice(int deviceNumber, string id)
        {
            return RegisterDevice(deviceNumber, id, OperationContext.Current.GetCallbackChannel<IModBusServiceCallback>());
        }

        /// <summary>
        /// A device number belongs to one registration id at a time; it is taken over only when the
        /// channel of its holder is gone.
        /// </summary>
        public bool RegisterDevice(int deviceNumber, string id, IModBusServiceCallback callback)
        {
            var device = _devices.AddOrUpdate(
                deviceNumber,
                n => new Device { Id = id, Callback = callback },
                (n, old) => old.Id == id || !IsAlive(old.Callback) ? new Device { Id = id, Callback = callback } : old);

            var registered = device.Id == id;
            EventsLogger.Info(this, string.Format("Регистрация SlaveId = {0} ({1}): {2}.", deviceNumber, id, registered ? "принята" : "отклонена"));
            return registered;
        }

        public void UnRegisterDevice(int deviceNumber, string id)
        {
            Device device;
            if (_devices.TryGetValue(deviceNumber, out device) && device.Id == id)
            {
                ((ICollection<KeyValuePair<int, Device>>)_devices).Remove(new KeyValuePair<int, Device>(deviceNumber, device));
                EventsLogger.Info(this, string.Format("Удалена регистрация SlaveId = {0} ({1}).", deviceNumber, id));
            }
        }

        public int[] GetRegisteredDevices()
        {
            return _devices.Keys.OrderBy(n => n).ToArray();
        }

        private static bool IsAlive(IModBusServiceCallback callback)
        {
            var channel = callback as ICommunicationObject;
            return channel == null || channel.State == CommunicationState.Opened;
        }

        /// <summary>
        /// Hands a master's request to the device registered under its number and the answer back:
        /// data and error code. A number nobody holds, or a holder that fails, answers "slave device
        /// failure"; a failed holder loses its registration.
        /// </summary>
        private void Forward(ModBusReadWriteEventArgs e, DeviceCall call)
        {
            Device device;
            if (!_devices.TryGetValue(e.DeviceId, out device))
            {
                e.ModBusException = ModBusParser.ERROR_SLAVE_DEVICE_FAILURE;
                return;
            }

            var args = new ModBusWcfEventArgs { Address = e.Address, Quantity = e.Quantity, Data = e.DataBytes };
            try
            {
                call(device.Callback, ref args);
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{5f3c2a1e-8b7d-4c6a-9e0f-1d2b3c4a5e6f}");
                ((ICollection<KeyValuePair<int, Device>>)_devices).Remove(new KeyValuePair<int, Device>(e.DeviceId, device));
                e.ModBusException = ModBusParser.ERROR_SLAVE_DEVICE_FAILURE;
                return;
            }

            e.ModBusException = args.Error;
            e.DataBytes = args.Data ?? new byte[0];
        }

        public void Dispose()
        {
            _modBus.Close();
            _wcfServer.Close();
        }
    }
}

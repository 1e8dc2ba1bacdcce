/*
 * Binds a flow switch device's properties to two byte packets: a method packet carrying the
 * thermostat temperature and the valve number, delay and time, and a state packet carrying the
 * measured temperature, the Consist byte and the sensor-present flag. When either packet raises
 * Updated, the mapper's ToOwner step runs only for that packet's maps. TransferMode runs the
 * method packet's ToMember step before handing that packet out, and Packets lists both packets.
 * Dispose removes the two Updated subscriptions made in the constructor.
 */
using System.Collections.Generic;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    /// <summary>
    /// Краник внутри камеры, в который идет алюминиевая трубочка 4 мм с карандаш толщиной (~11 мм), к которой присоединяется капилляр, который идет в инжектор
    /// </summary>
    internal class FlowSwitch: NotifyPropertyChanged, INamedDevice<byte>, IModeDevice<byte>
    {
        /// <summary>
        /// Reachable only through the explicit INamedDevice&lt;byte&gt;.Id implementation below, so
        /// callers see it only via that interface.
        /// </summary>
        private const string Id = "FlowSwitch";

        #region Mapping
        /// <summary>
        /// Keyed by packet object, so the maps for the method packet and the state packet stay
        /// separate and PacketUpdated can select them by sender.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();
        #endregion

        #region Constructor
        public FlowSwitch(IInstrument instrument, int number)
        {
            Number = number;
            _methodPacket = new FlowSwitchMethodPacket();
            _statePacket = new FlowSwitchStatePacket();
            // Both packets share one handler; the sender tells it which packet's maps to apply.
            _methodPacket.Updated += PacketUpdated;
            _statePacket.Updated += PacketUpdated;
            // Each AddMap pairs this object's setter and getter with the matching packet field's
            // setter and getter; the method packet gets the four assigned parameters, with
            // ValveDelay and ValveTime going to the fields ValveSwitchingDelay and
            // ValveSwitchingTime.
            _mapper[_methodPacket].AddMap<double>(d=>ThermostatTemperature=d, ()=>ThermostatTemperature, d=>_methodPacket.Temperature=d, ()=>_methodPacket.Temperature);
            _mapper[_methodPacket].AddMap<int>(d => ValveNumber= d, () => ValveNumber, i => _methodPacket.ValveNumber=i, () => _methodPacket.ValveNumber);
            _mapper[_methodPacket].AddMap<int>(d => ValveDelay = d, () => ValveDelay, i => _methodPacket.ValveSwitchingDelay = i, () => _methodPacket.ValveSwitchingDelay);
            _mapper[_methodPacket].AddMap<int>(d => ValveTime = d, () => ValveTime, d => _methodPacket.ValveSwitchingTime = d, () => _methodPacket.ValveSwitchingTime);
            // The state packet gets the three measured values: Temperature, Consist and
            // TemperatureSensorPresent.
            _mapper[_statePacket].AddMap<double>(d=>Temperature=d,()=>Temperature, d=>_statePacket.Temperature=d,()=>_statePacket.Temperature);
            _mapper[_statePacket].AddMap<byte>(d=>Consist=d, ()=>Consist, b=>_statePacket.Consist=b, ()=>_statePacket.Consist);
            _mapper[_statePacket].AddMap<bool>(d=>TemperatureSensorPresent=d, ()=>TemperatureSensorPresent, b=>_statePacket.TemperatureSensorPresent=b,()=> _statePacket.TemperatureSensorPresent);
            // Created last, after every map is registered, from this device and the instrument.
            FlatParams = new FlatParams<byte>(this, instrument, null);
        }
        #endregion

        #region Parameters
        private double _thermostatTemperature;
        private int _valveNumber;
        private int _valveDelay;
        private int _valveTime;
        [AssignedParameter]
        public double ThermostatTemperature
        {
            get { return _thermostatTemperature; }
            set { SetProperty(ref _thermostatTemperature, value, "ThermostatTemperature"); }
        }
        [AssignedParameter]
        public int ValveNumber
        {
            get { return _valveNumber; }
            set { SetProperty(ref _valveNumber, value, "ValveNumber"); }
        }
        [AssignedParameter]
        public int ValveDelay
        {
            get { return _valveDelay; }
            set { SetProperty(ref _valveDelay, value, "ValveDelay"); }
        }
        [AssignedParameter]
        public int ValveTime
        {
            get { return _valveTime; }
            set { SetProperty(ref _valveTime, value, "ValveTime"); }
        }

        /// <summary>
        /// Backing fields for Consist and TemperatureSensorPresent, which are measured values
        /// filled from the state packet even though they sit in this region.
        /// </summary>
        private byte _consist;
        private bool _temperatureSensorPresent;
        #endregion

        #region State
        private double _temperature;
        [MeasuredParameter]
        public double Temperature
        {
            get { return _temperature; }
            set
            {
                // Unlike the other properties, this setter skips SetProperty and raises
                // PropertyChanged on every assignment, even when the value is unchanged.
                _temperature = value;
                RaisePropertyChanged("Temperature");
            }
        }
        [MeasuredParameter]
        public byte Consist
        {
            get { return _consist; }
            set { SetProperty(ref _consist, value, "Consist"); }
        }
        [MeasuredParameter]
        public bool TemperatureSensorPresent
        {
            get { return _temperatureSensorPresent; }
            set { SetProperty(ref _temperatureSensorPresent, value, "TemperatureSensorPresent"); }
        }
        #endregion

        

        #region Packets
        private readonly FlowSwitchMethodPacket _methodPacket;
        private readonly FlowSwitchStatePacket _statePacket;
        private void PacketUpdated(object sender, System.EventArgs e)
        {
            // Only the maps registered for the packet that raised Updated are run, so a state
            // update never touches the assigned parameters and the reverse.
            _mapper[sender].ToOwner();
        }
        /// <summary>Перечень поддерживаемых прибором пакетов методов</summary>
        public IEnumerable<IPacket<byte>> Packets
        {
            get
            {
                // Order is fixed: the method packet first, then the state packet.
                yield return _methodPacket;
                yield return _statePacket;
            }
        }
        #endregion

        #region InstrumentParams
        /// <summary>Контейнер плоских списков параметров, которые отображаются и сохраняются</summary>
        public FlatParams<byte> FlatParams { get; private set; }
        #endregion

        #region INamedDevice
        /// <summary>Идентификатор устройства</summary>
        string INamedDevice<byte>.Id
        {
            get { return Id; }
        }
        public int Number { get; private set; }
        #endregion

        /// <summary>
        /// An iterator, so calling it does nothing until enumeration starts; ToMember then runs
        /// before the method packet is yielded, so that step is done by the time the caller gets
        /// the packet. The state packet is not part of this transfer.
        /// </summary>
        public IEnumerable<IPacket<byte>> TransferMode()
        {
            _mapper[_methodPacket].ToMember();
            yield return _methodPacket;
        }

        public void Dispose()
        {
            // Undoes both constructor subscriptions so neither packet calls back into this object
            // after disposal.
            _methodPacket.Updated -= PacketUpdated;
            _statePacket.Updated -= PacketUpdated;
        }
    }
}

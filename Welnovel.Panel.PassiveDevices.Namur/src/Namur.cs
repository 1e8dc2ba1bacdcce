/*
 * Models a two-input passive device that is polled over Modbus through an IPassiveDeviceChannel,
 * and exposes its readings and settings as change-notifying properties. Init wires up the channel
 * events and builds the SimplyModBus master. Each Connected event starts a worker thread that
 * loops in ProcessRequests: it decodes a coil word into booleans via ToBinaryData, parses six
 * holding registers into counters via SerializeRegData, and fetches the config and tax blocks
 * until one read of each succeeds. OnRunMethod pushes the locally edited config and tax blocks to
 * the device when they differ from what it holds, then reloads them from the reply. Channel
 * settings and labels are kept in ProfileStorage rather than in fields, and Dispose detaches from
 * the channel and ends the polling loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.PassiveDevices.Common;
using Welnovel.Panel.PassiveDevices.Namur.ModBus;

namespace Welnovel.Panel.PassiveDevices.Namur
{
    /// <summary>
    /// Implements IPassiveDevice so the panel can attach it to a channel with Init and detach it
    /// with Dispose; NotifyPropertyChanged supplies the SetProperty and RaisePropertyChanged used
    /// by the properties.
    /// </summary>
    internal class Namur : NotifyPropertyChanged, IPassiveDevice, IDisposable
    {
        /// <summary>
        /// Set by Init; every Modbus request and event subscription goes through it, so Init must
        /// run before Dispose or any channel event.
        /// </summary>
        private IPassiveDeviceChannel _channel;
        /// <summary>
        /// Modbus master bound to _channel at slave address 0x01; the polling thread and
        /// OnRunMethod both use it.
        /// </summary>
        private SimplyModBus _master;
        /// <summary>
        /// Loop condition for ProcessRequests: ChannelConnected sets it to true and Dispose clears
        /// it, so the worker leaves after its current pass.
        /// </summary>
        private bool _isActual;
        /// <summary>
        /// Worker started on each connect; it is kept only so ChannelDisconnected can abort it.
        /// </summary>
        private Thread _workThread;
        /// <summary>
        /// Created in Init over this object and the channel's instrument; Dispose uses it to remove
        /// the parameters from the instrument.
        /// </summary>
        private FlatParams<byte> _flatParams;
        /// <summary>
        /// Cleared on each connect; ProcessRequests retries GetConfig on every pass until one reply
        /// is read and parsed, then stops asking.
        /// </summary>
        private bool _isConfigReaded;
        /// <summary>
        /// Same one-shot retry scheme as _isConfigReaded, applied to the tax block.
        /// </summary>
        private bool _isTaxReaded;
        #region Config

        public const string Led1ConfigPropertyName = "Led1Config";
        private byte _led1Config;

        public const string Led2ConfigPropertyName = "Led2Config";
        private byte _led2Config;

        public const string Led3ConfigPropertyName = "Led3Config";
        private byte _led3Config;

        public const string Relay1ConfigPropertyName = "Relay1Config";
        private byte _relay1Config;

        public const string Relay2ConfigPropertyName = "Relay2Config";
        private byte _relay2Config;

        public const string ResponseDelayChannel1PropertyName = "ResponseDelayChannel1";
        private byte _responseDelayChannel1;

        public const string ResponseDelayChannel2PropertyName = "ResponseDelayChannel2";
        private byte _responseDelayChannel2;

        public const string ChannelISettingsPropertyName = "ChannelISettings";

        public const string ChannelIISettingsPropertyName = "ChannelIISettings";

        public const string ChannelIDescriptionPropertyName = "ChannelIDescription";

        public const string ChannelIIDescriptionPropertyName = "ChannelIIDescription";
        /// <summary>
        /// Fallback labels that the description getters return while ProfileStorage holds null for
        /// their key.
        /// </summary>
        private string _channelIDescription = "Вход 1";
        private string _channelIiDescription = "Вход 2";

        public const string RelayIDescriptionPropertyName = "RelayIDescription";

        public const string RelayIIDescriptionPropertyName = "RelayIIDescription";
        private string _relayIDescription = "Реле 1";
        private string _relayIiDescription = "Реле 2";

        /// <summary>
        /// Raw configuration byte; it is the first data byte of the block in SerializeConfig.
        /// </summary>
        [AssignedParameter]
        public byte Led1Config
        {
            get { return _led1Config; }
            set
            {
                SetProperty(ref _led1Config, value, Led1ConfigPropertyName);
            }
        }

        [AssignedParameter]
        public byte Led2Config
        {
            get { return _led2Config; }
            set
            {
                SetProperty(ref _led2Config, value, Led2ConfigPropertyName);
            }
        }

        [AssignedParameter]
        public byte Led3Config
        {
            get { return _led3Config; }
            set
            {
                SetProperty(ref _led3Config, value, Led3ConfigPropertyName);
            }
        }

        [AssignedParameter]
        public byte Relay1Config
        {
            get { return _relay1Config; }
            set
            {
                SetProperty(ref _relay1Config, value, Relay1ConfigPropertyName);
            }
        }

        [AssignedParameter]
        public byte Relay2Config
        {
            get { return _relay2Config; }
            set
            {
                SetProperty(ref _relay2Config, value, Relay2ConfigPropertyName);
            }
        }

        /// <summary>
        /// The two response delays are the last two bytes of the config block.
        /// </summary>
        [AssignedParameter]
        public byte ResponseDelayChannel1
        {
            get { return _responseDelayChannel1; }
            set
            {
                SetProperty(ref _responseDelayChannel1, value, ResponseDelayChannel1PropertyName);
            }
        }

        [AssignedParameter]
        public byte ResponseDelayChannel2
        {
            get { return _responseDelayChannel2; }
            set
            {
                SetProperty(ref _responseDelayChannel2, value, ResponseDelayChannel2PropertyName);
            }
        }

        /// <summary>
        /// Persisted in ProfileStorage as the enum name string rather than in a field; a missing or
        /// unparsable entry reads as ChannelSettings.Namur. The setter stores the name and raises
        /// the change itself.
        /// </summary>
        [AssignedParameter(Alias = ChannelISettingsPropertyName)]
        public ChannelSettings ChannelISettings
        {
            get
            {
                ChannelSettings result;
                return Enum.TryParse(ProfileStorage.Instance[ChannelISettingsPropertyName], out result)
                           ? result
                           : ChannelSettings.Namur;
            }
            set
            {
                ProfileStorage.Instance[ChannelISettingsPropertyName] = value.ToString();
                RaisePropertyChanged(ChannelISettingsPropertyName);
            }
        }

        /// <summary>
        /// Same storage and Namur fallback as ChannelISettings, under its own key.
        /// </summary>
        [AssignedParameter(Alias = ChannelIISettingsPropertyName)]
        public ChannelSettings ChannelIISettings
        {
            get
            {
                ChannelSettings result;
                return Enum.TryParse(ProfileStorage.Instance[ChannelIISettingsPropertyName], out result)
                           ? result
                           : ChannelSettings.Namur;
            }
            set
            {
                ProfileStorage.Instance[ChannelIISettingsPropertyName] = value.ToString();
                RaisePropertyChanged(ChannelIISettingsPropertyName);
            }
        }

        /// <summary>
        /// A null from ProfileStorage falls back to the field default; any stored value is returned
        /// instead.
        /// </summary>
        [AssignedParameter(Alias = ChannelIDescriptionPropertyName)]
        public string ChannelIDescription
        {
            get { return ProfileStorage.Instance[ChannelIDescriptionPropertyName] ?? _channelIDescription; }
            set
            {
                ProfileStorage.Instance[ChannelIDescriptionPropertyName] = value;
                RaisePropertyChanged(ChannelIDescriptionPropertyName);
            }
        }

        [AssignedParameter(Alias = ChannelIIDescriptionPropertyName)]
        public string ChannelIIDescription
        {
            get { return ProfileStorage.Instance[ChannelIIDescriptionPropertyName] ?? _channelIiDescription; }
            set
            {
                ProfileStorage.Instance[ChannelIIDescriptionPropertyName] = value;
                RaisePropertyChanged(ChannelIIDescriptionPropertyName);
            }
        }

        [AssignedParameter(Alias = RelayIDescriptionPropertyName)]
        public string RelayIDescription
        {
            get { return ProfileStorage.Instance[RelayIDescriptionPropertyName] ?? _relayIDescription; }
            set
            {
                ProfileStorage.Instance[RelayIDescriptionPropertyName] = value;
                RaisePropertyChanged(RelayIDescriptionPropertyName);
            }
        }

        [AssignedParameter(Alias = RelayIIDescriptionPropertyName)]
        public string RelayIIDescription
        {
            get { return ProfileStorage.Instance[RelayIIDescriptionPropertyName] ?? _relayIiDescription; }
            set
            {
                ProfileStorage.Instance[RelayIIDescriptionPropertyName] = value;
                RaisePropertyChanged(RelayIIDescriptionPropertyName);
            }
        }
        #endregion

        #region BinaryReg

        public const string DryContactChannel1PropertyName = "DryContactChannel1";
        private bool _dryContactChannel1;

        /// <summary>
        /// Measured values are assigned on every poll by ToBinaryData or SerializeRegData, and
        /// their setters raise a change on every assignment, even when the value is the same.
        /// </summary>
        [MeasuredParameter]
        public bool DryContactChannel1
        {
            get { return _dryContactChannel1; }
            set
            {
                _dryContactChannel1 = value;
                RaisePropertyChanged(DryContactChannel1PropertyName);
            }
        }

        public const string DryContactChannel2PropertyName = "DryContactChannel2";
        private bool _dryContactChannel2;

        [MeasuredParameter]
        public bool DryContactChannel2
        {
            get { return _dryContactChannel2; }
            set
            {
                _dryContactChannel2 = value;
                RaisePropertyChanged(DryContactChannel2PropertyName);
            }
        }


        public const string StateNamurChannel1PropertyName = "StateNamurChannel1";
        private bool _stateNamurChannel1;

        [MeasuredParameter]
        public bool StateNamurChannel1
        {
            get { return _stateNamurChannel1; }
            set
            {
                _stateNamurChannel1 = value;
                RaisePropertyChanged(StateNamurChannel1PropertyName);
            }
        }

        public const string ReliabilityNamurChannel1PropertyName = "ReliabilityNamurChannel1";
        private bool _reliabilityNamurChannel1;

        /// <summary>
        /// Also raises AlarmChannelI and IsAlarmI, because both are computed from this flag and
        /// have no setters of their own.
        /// </summary>
        [MeasuredParameter]
        public bool ReliabilityNamurChannel1
        {
            get { return _reliabilityNamurChannel1; }
            set
            {
                _reliabilityNamurChannel1 = value;
                RaisePropertyChanged(ReliabilityNamurChannel1PropertyName, AlarmChannel1PropertyName, "IsAlarmI");
            }
        }

        public const string StateNamurChannel2PropertyName = "StateNamurChannel2";
        private bool _stateNamurChannel2;

        [MeasuredParameter]
        public bool StateNamurChannel2
        {
            get { return _stateNamurChannel2; }
            set
            {
                _stateNamurChannel2 = value;
                RaisePropertyChanged(StateNamurChannel2PropertyName);
            }
        }

        public const string ReliabilityNamurChannel2PropertyName = "ReliabilityNamurChannel2";
        private bool _reliabilityNamurChannel2;

        /// <summary>
        /// Raises AlarmChannelII and IsAlarmII for the same reason as on channel 1.
        /// </summary>
        [MeasuredParameter]
        public bool ReliabilityNamurChannel2
        {
            get { return _reliabilityNamurChannel2; }
            set
            {
                _reliabilityNamurChannel2 = value;
                RaisePropertyChanged(ReliabilityNamurChannel2PropertyName, AlarmChannel2PropertyName, "IsAlarmII");
            }
        }

        public const string Direction1_2PropertyName = "Direction1_2";
        private bool _direction12;

        [MeasuredParameter]
        public bool Direction1_2
        {
            get { return _direction12; }
            set
            {
                _direction12 = value;
                RaisePropertyChanged(Direction1_2PropertyName);
            }
        }

        public const string Direction2_1PropertyName = "Direction2_1";
        private bool _direction21;

        [MeasuredParameter]
        public bool Direction2_1
        {
            get { return _direction21; }
            set
            {
                _direction21 = value;
                RaisePropertyChanged(Direction2_1PropertyName);
            }
        }

        public const string Relay1PropertyName = "Relay1";
        private bool _relay1;

        [MeasuredParameter]
        public bool Relay1
        {
            get { return _relay1; }
            set
            {
                _relay1 = value;
                RaisePropertyChanged(Relay1PropertyName);
            }
        }

        public const string Relay2PropertyName = "Relay2";
        private bool _relay2;

        [MeasuredParameter]
        public bool Relay2
        {
            get { return _relay2; }
            set
            {
                _relay2 = value;
                RaisePropertyChanged(Relay2PropertyName);
            }
        }

        public const string Led1PropertyName = "Led1";
        private bool _led1;

        [MeasuredParameter]
        public bool Led1
        {
            get { return _led1; }
            set
            {
                _led1 = value;
                RaisePropertyChanged(Led1PropertyName);
            }
        }

        public const string Led2PropertyName = "Led2";
        private bool _led2;

        [MeasuredParameter]
        public bool Led2
        {
            get { return _led2; }
            set
            {
                _led2 = value;
                RaisePropertyChanged(Led2PropertyName);
            }
        }

        public const string Led3PropertyName = "Led3";
        private bool _led3;

        [MeasuredParameter]
        public bool Led3
        {
            get { return _led3; }
            set
            {
                _led3 = value;
                RaisePropertyChanged(Led3PropertyName);
            }
        }

        public const string Divider1PropertyName = "Divider1";
        private bool _divider1;

        [MeasuredParameter]
        public bool Divider1
        {
            get { return _divider1; }
            set
            {
                _divider1 = value;
                RaisePropertyChanged(Divider1PropertyName);
            }
        }

        public const string Divider2PropertyName = "Divider2";
        private bool _divider2;

        [MeasuredParameter]
        public bool Divider2
        {
            get { return _divider2; }
            set
            {
                _divider2 = value;
                RaisePropertyChanged(Divider2PropertyName);
            }
        }

        /// <summary>
        /// True only when the reliability bit is set and input 1 is configured as Namur; with any
        /// other setting the bit raises no warning.
        /// </summary>
        public const string AlarmChannel1PropertyName = "AlarmChannelI";
        [WarningParameter(Alias = AlarmChannel1PropertyName)]
        public bool AlarmChannelI
        {
            get { return ReliabilityNamurChannel1 && ChannelISettings == ChannelSettings.Namur; }
        }

        /// <summary>
        /// Integer form of AlarmChannelI, 1 or 0, published as a measured value.
        /// </summary>
        [MeasuredParameter(Alias = "IsAlarmI")]
        public int IsAlarmI
        {
            get { return AlarmChannelI? 1:0; }
        }

        [MeasuredParameter(Alias = "IsAlarmII")]
        public int IsAlarmII
        {
            get { return AlarmChannelII ? 1 : 0; }
        }

        public const string AlarmChannel2PropertyName = "AlarmChannelII";
        [WarningParameter(Alias = AlarmChannel2PropertyName)]
        public bool AlarmChannelII
        {
            get { return ReliabilityNamurChannel2 && ChannelIISettings == ChannelSettings.Namur; }
        }

        private byte[] _buffer = new byte[2];
        /// <summary>
        /// Unpacks the first two bytes of the ReadCoils reply into fifteen flags, bit 0 through bit
        /// 14; bit 15 is ignored. BitConverter uses the machine byte order, so on little-endian
        /// hardware the first byte holds bits 0-7. For example, data {0x05, 0x01} gives 0x0105,
        /// which sets DryContactChannel1, StateNamurChannel1 and Relay1 and clears every other
        /// flag. Fewer than two bytes makes ToUInt16 throw, and the polling loop logs that
        /// exception.
        /// </summary>
        private void ToBinaryData(byte[] data)
        {
            ushort value = BitConverter.ToUInt16(data, 0);
            DryContactChannel1 = (value & 0x0001) == 0x0001;
            DryContactChannel2 = (value & 0x0002) == 0x0002;
            StateNamurChannel1 = (value & 0x0004) == 0x0004;
            ReliabilityNamurChannel1 = (value & 0x0008) == 0x0008;
            StateNamurChannel2 = (value & 0x0010) == 0x0010;
            ReliabilityNamurChannel2 = (value & 0x0020) == 0x0020;
            Direction1_2 = (value & 0x0040) == 0x0040;
            Direction2_1 = (value & 0x0080) == 0x0080;
            Relay1 = (value & 0x0100) == 0x0100;
            Relay2 = (value & 0x0200) == 0x0200;
            Led1 = (value & 0x0400) == 0x0400;
            Led2 = (value & 0x0800) == 0x0800;
            Led3 = (value & 0x1000) == 0x1000;
            Divider1 = (value & 0x2000) == 0x2000;
            Divider2 = (value & 0x4000) == 0x4000;
        }
        #endregion

        #region Реестры

        public const string RotationSpeedChannel1PropertyName = "RotationSpeedChannel1";
        private int _rotationSpeedChannel1;

        [MeasuredParameter]
        public int RotationSpeedChannel1
        {
            get { return _rotationSpeedChannel1; }
            set
            {
                _rotationSpeedChannel1 = value;
                RaisePropertyChanged(RotationSpeedChannel1PropertyName);
            }
        }

        public const string ImpulseSpeedChannel1PropertyName = "ImpulseSpeedChannel1";
        private int _impulseSpeedChannel1;

        [MeasuredParameter]
        public int ImpulseSpeedChannel1
        {
            get { return _impulseSpeedChannel1; }
            set
            {
                _impulseSpeedChannel1 = value;
                RaisePropertyChanged(ImpulseSpeedChannel1PropertyName);
            }
        }

        public const string MissedImpulsesChannel1PropertyName = "MissedImpulsesChannel1";
        private int _missedImpulsesChannel1;

        [MeasuredParameter]
        public int MissedImpulsesChannel1
        {
            get { return _missedImpulsesChannel1; }
            set
            {
                _missedImpulsesChannel1 = value; 
                RaisePropertyChanged(MissedImpulsesChannel1PropertyName);
            }
        }

        public const string RotationSpeedChannel2PropertyName = "RotationSpeedChannel2";
        private int _rotationSpeedChannel2;

        [MeasuredParameter]
        public int RotationSpeedChannel2
        {
            get { return _rotationSpeedChannel2; }
            set
            {
                _rotationSpeedChannel2 = value; 
                RaisePropertyChanged(RotationSpeedChannel2PropertyName);
            }
        }

        public const string ImpulseSpeedChannel2PropertyName = "ImpulseSpeedChannel2";
        private int _impulseSpeedChannel2;

        [MeasuredParameter]
        public int ImpulseSpeedChannel2
        {
            get { return _impulseSpeedChannel2; }
            set
            {
                _impulseSpeedChannel2 = value; 
                RaisePropertyChanged(ImpulseSpeedChannel2PropertyName);
            }
        }

        public const string MissedImpulsesChannel2PropertyName = "MissedImpulsesChannel2";
        private int _missedImpulsesChannel2;

        [MeasuredParameter]
        public int MissedImpulsesChannel2
        {
            get { return _missedImpulsesChannel2; }
            set
            {
                _missedImpulsesChannel2 = value; 
                RaisePropertyChanged(MissedImpulsesChannel2PropertyName);
            }
        }

        /// <summary>
        /// The order must match the device's register layout: six consecutive UInt16 values, one
        /// for each register read from address 0. Each call pairs a getter with a setter, so the
        /// same sequence serves both reading and writing.
        /// </summary>
        public void SerializeRegData(Wrapper wrapper)
        {
            wrapper.AsUInt16(() => RotationSpeedChannel1, i => RotationSpeedChannel1 = i);
            wrapper.AsUInt16(() => ImpulseSpeedChannel1, i => ImpulseSpeedChannel1 = i);
            wrapper.AsUInt16(() => MissedImpulsesChannel1, i => MissedImpulsesChannel1 = i);
            wrapper.AsUInt16(() => RotationSpeedChannel2, i => RotationSpeedChannel2 = i);
            wrapper.AsUInt16(() => ImpulseSpeedChannel2, i => ImpulseSpeedChannel2 = i);
            wrapper.AsUInt16(() => MissedImpulsesChannel2, i => MissedImpulsesChannel2 = i);
        }
        #endregion

        /// <summary>
        /// Tax block layout shared by the read in ProcessRequests, the compare in OnRunMethod and
        /// the write-back: ACCT1, Nz1 and UST1 for channel 1, then the same three for channel 2.
        /// Unlike SerializeConfig it has no prefix byte, so the written bytes compare directly with
        /// GetTax's reply.
        /// </summary>
        private void SerializeTax(Wrapper wrapper)
        {
            wrapper.AsByte(() => ACCT1, b => ACCT1 = b);
            wrapper.AsByte(() => Nz1, b => Nz1 = b);
            wrapper.AsUInt16(() => UST1, u => UST1 = u);
            wrapper.AsByte(() => ACCT2, b => ACCT2 = b);
            wrapper.AsByte(() => Nz2, b => Nz2 = b);
            wrapper.AsUInt16(() => UST2, u => UST2 = u);
        }

        /// <summary>
        /// Tax fields for each channel; SerializeTax handles ACCT and Nz as single bytes and UST as
        /// a UInt16.
        /// </summary>
        public const string ACCT1PropertyName = "ACCT1";
        private byte _acct1;

        [AssignedParameter]
        public byte ACCT1
        {
            get { return _acct1; }
            set { SetProperty(ref _acct1, value, ACCT1PropertyName); }
        }

        public const string Nz1PropertyName = "Nz1";
        private byte _nz1;

        [AssignedParameter]
        public byte Nz1
        {
            get { return _nz1; }
            set { SetProperty(ref _nz1, value, Nz1PropertyName); }
        }

        public const string UST1PropertyName = "UST1";
        private ushort _ust1;

        [AssignedParameter]
        public ushort UST1
        {
            get { return _ust1; }
            set { SetProperty(ref _ust1, value, UST1PropertyName); }
        }

        public const string ACCT2PropertyName = "ACCT2";
        private byte _acct2;

        [AssignedParameter]
        public byte ACCT2
        {
            get { return _acct2; }
            set { SetProperty(ref _acct2, value, ACCT2PropertyName); }
        }

        public const string Nz2PropertyName = "Nz2";
        private byte _nz2;

        [AssignedParameter]
        public byte Nz2
        {
            get { return _nz2; }
            set { SetProperty(ref _nz2, value, Nz2PropertyName); }
        }

        public const string UST2PropertyName = "UST2";
        private ushort _ust2;

        [AssignedParameter]
        public ushort UST2
        {
            get { return _ust2; }
            set { SetProperty(ref _ust2, value, UST2PropertyName); }
        }

        /// <summary>
        /// Must follow Init. It unsubscribes first so that no new connect can restart polling, then
        /// clears _isActual so a running ProcessRequests exits after its current pass instead of
        /// being aborted.
        /// </summary>
        public void Dispose()
        {
            _channel.Connected -= ChannelConnected;
            _channel.Disconnected -= ChannelDisconnected;
            _channel.DataRecveived -= ChannelDataReceived;
            _channel.OnRunMethod -= OnRunMethod;
            _isActual = false;
            // Removing the parameters from the instrument is queued through PanelThreadHelper
            // rather than run on the caller's thread.
            PanelThreadHelper.QueueUserWorkItem(() => _flatParams.ProcessAll(fp => _channel.Instrument.RemoveParam(fp)));
        }

        private void ChannelDataReceived(ArraySegment<byte> obj)
        { 
        }

        /// <summary>
        /// Aborts the worker, possibly in the middle of a request. ProcessRequests catches and logs
        /// the ThreadAbortException, the runtime re-raises it at the end of the catch, and the loop
        /// ends. _isActual stays true until the next connect or Dispose.
        /// </summary>
        private void ChannelDisconnected()
        {
            if(_workThread != null) _workThread.Abort();
        }

        /// <summary>
        /// Resets both one-shot flags so config and tax are fetched from the device again after
        /// every reconnect, then starts a fresh worker.
        /// </summary>
        private void ChannelConnected()
        {
            _isActual = true;
            _isConfigReaded = false;
            _isTaxReaded = false;
            _workThread = PanelThreadHelper.StartThread(ProcessRequests);
        }

        /// <summary>
        /// Polling loop run on the worker thread. Each pass reads the status coils and the counter
        /// registers, plus the config and tax blocks until each has been read once. A non-Ok result
        /// is skipped, an exception is logged, and both are retried on the next pass.
        /// </summary>
        private void ProcessRequests()
        {
            while (_isActual)
            {
                // Pause before each pass, so passes start at least 100 ms apart.
                Thread.Sleep(100);
                try
                {
                    byte[] reg;
                    // Fifteen coils from address 0 map onto the fifteen flags in ToBinaryData; a
                    // non-Ok result leaves the previous flag values in place.
                    if (_master.ReadCoils(0, 15, out reg) == ModBusFuncResult.Ok)
                    {
                        ToBinaryData(reg);
                    }
                    byte[] regData;
                    // Six registers from address 0, parsed in SerializeRegData order.
                    if (_master.ReadHoldingRegisters(0, 6, out regData) == ModBusFuncResult.Ok)
                    {
                        using (var ms = new MemoryStream(regData))
                        {
                            SerializeRegData(new ReaderWrapper(ms, null));
                        }

                    }
                    
                    // The flag is set only after parsing succeeds, so a failed or throwing read is
                    // retried on the next pass.
                    if (!_isConfigReaded)
                    {
                        byte[] config;
                        if (_master.GetConfig(out config) == ModBusFuncResult.Ok)
                        {
                            using (var ms = new MemoryStream(config))
                            {
                                SerializeConfig(new ReaderWrapper(ms, null));
                                _isConfigReaded = true;
                            }
                        }
                    }

                    if (!_isTaxReaded)
                    {
                        byte[] tax;
                        if (_master.GetTax(out tax) == ModBusFuncResult.Ok)
                        {
                            using (var ms = new MemoryStream(tax))
                            {
                                SerializeTax(new ReaderWrapper(ms, null));
                                _isTaxReaded = true;
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Logs with a fixed identifier and keeps looping, so one bad reply does not
                    // stop polling.
                    EventsLogger.Error(this, ex, "{5ad88095-7bb0-4f0d-99b0-08adcad485ad}");
                }
            }
        }

        /// <summary>
        /// Subscribes the handlers, then builds the master over the channel and the parameter set
        /// over the instrument; CreateMaster reads _channel, so the assignment has to come first.
        /// </summary>
        public void Init(IPassiveDeviceChannel channel)
        {
            _channel = channel;
            _channel.Connected += ChannelConnected;
            _channel.Disconnected += ChannelDisconnected;
            _channel.DataRecveived += ChannelDataReceived;
            _channel.OnRunMethod += OnRunMethod;
            CreateMaster();
            _flatParams = new FlatParams<byte>(this, _channel.Instrument);
        }

        /// <summary>
        /// Pushes edits to the device. It reads the current config and tax first, serializes the
        /// local values in the same layout, and writes a block only when its bytes differ. The
        /// device's reply is parsed back so the properties show what the device returned. The int
        /// argument is not used.
        /// </summary>
        private void OnRunMethod(int obj)
        {
            
            byte[] config;
            // The results of these reads are not checked; the returned arrays go straight into the
            // comparisons below.
            _master.GetConfig(out config);
            byte[] tax;
            _master.GetTax(out tax);
            using (var ms = new MemoryStream())
            {
                // The writer output begins with the 0xcf prefix from SerializeConfig. The
                // comparison therefore skips one byte, while SetConfig receives the full array
                // including the prefix.
                SerializeConfig(new WriterWrapper(ms, null));
                byte[] arr = new byte[ms.Length];
                // Writing left the stream position at the end, so it is rewound before the bytes
                // are copied into an array of exactly the stream's length.
                ms.Position = 0;
                ms.Read(arr, 0, arr.Length);
                if (!IsSequenceEquals(arr.Skip(1), config))
                {
                    byte[] res;
                    if (_master.SetConfig(arr, out res) == ModBusFuncResult.Ok)
                    {
                        using (var ms1 = new MemoryStream(res))
                        {
                            // SerializeConfig reads no prefix, so the reply is parsed from its
                            // first byte.
                            SerializeConfig(new ReaderWrapper(ms1, null));
                            _isConfigReaded = true;
                        }
                    }
                    else MessageHelper.PopupMessage("Namur. Transfer method Error", new string[0], 0xFFFF0000);
                }
            }
            using (var ms = new MemoryStream())
            {
                SerializeTax(new WriterWrapper(ms, null));
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, arr.Length);
                // The tax block has no prefix, so the whole written array is compared with the
                // device's bytes.
                if (!IsSequenceEquals(arr, tax))
                {
                    byte[] res;
                    if (_master.SetTax(arr, out res) == ModBusFuncResult.Ok)
                    {
                        using (var ms2 = new MemoryStream(res))
                        {
                            SerializeTax(new ReaderWrapper(ms2, null));
                            _isConfigReaded = true;
                        }
                    }
                    else MessageHelper.PopupMessage("Namur. Transfer Tax Error", new string[0], 0xFFFF0000);
                }
            }
        }

        /// <summary>
        /// Materializes both sequences, compares their lengths first and then compares byte by
        /// byte. For example, {1,2} against {1,2,3} is false on length alone. ToArray throws on a
        /// null sequence.
        /// </summary>
        private static bool IsSequenceEquals(IEnumerable<byte> sequence, IEnumerable<byte> otherSequence)
        {
            var s1 = sequence.ToArray();
            var s2 = otherSequence.ToArray();
            if (s1.Length != s2.Length) return false;
            return !s1.Where((t, i) => !Equals(t, s2[i])).Any();
        }

        private void CreateMaster()
        {
            // The slave address 0x01 is fixed for this device.
            _master = new SimplyModBus(_channel, 0x01);
        }
        /// <summary>
        /// Config block layout: three LED settings, two relay settings and the two response delays,
        /// one byte each. The 0xcf prefix is emitted only when writing, and reading expects the
        /// data without it, which is why OnRunMethod drops one byte before comparing.
        /// </summary>
        private void SerializeConfig(Wrapper wrapper)
        {
            if (wrapper is WriterWrapper)
            {
                // Prefix byte for writes only; its setter is empty, so nothing is stored from it.
                wrapper.AsByte(() => 0xcf, i => { });
            }
            wrapper.AsByte(() => Led1Config, b => Led1Config = b);
            wrapper.AsByte(() => Led2Config, b => Led2Config = b);
            wrapper.AsByte(() => Led3Config, b => Led3Config = b);
            wrapper.AsByte(() => Relay1Config, b => Relay1Config = b);
            wrapper.AsByte(() => Relay2Config, b => Relay2Config = b);
            wrapper.AsByte(() => ResponseDelayChannel1, b => ResponseDelayChannel1 = b);
            wrapper.AsByte(() => ResponseDelayChannel2, b => ResponseDelayChannel2 = b);
        }
    }
}

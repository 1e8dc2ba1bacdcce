/*
 * Turns the device's raw packets into bindable measured properties. The module creates and owns
 * one measured-sample packet and listens to the versions and config packets it is given. Each
 * measured batch is routed sample by sample into the channel properties by its Rrrrr code. A
 * versions packet with index 32 sets Version. Config packet updates go through the property mapper
 * into EnvironmentPressureDelta. EnvironmentPressureCorrected is recomputed whenever the raw
 * pressure or the delta is set, and Dispose detaches all three packet handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    internal class TemperatureModule : NotifyPropertyChanged, IDevice<byte>
    {
        private readonly VersionsPacket1 _versionsPacket;
        private readonly ConfigPacket _configPacket;
        private readonly MeasuredPacket<SensorSample> _measuredPacket;
        private string _version;
        private double _environmentTemperature;
        private double _environmentPressure;
        /// <summary>
        /// Passed to SetProperty as the explicit change-notification name for
        /// EnvironmentPressureCorrected.
        /// </summary>
        public const string EnvironmentPressureCorrectedPropertyName = "EnvironmentPressureCorrected";
        private double _environmentPressureCorrected;
        private double _additionalChannel1;
        private double _additionalChannel2;
        private double _adc1Support;
        private double _adc1Ground;
        private double _adc2Support;
        private double _adc2Ground;
        private double _ignitionSpiral1;
        private double _ignitionSpiral2;
        private double _v200;
        /// <summary>
        /// Passed to SetProperty as the explicit change-notification name for
        /// EnvironmentPressureDelta.
        /// </summary>
        public const string EnvironmentPressureDeltaPropertyName = "EnvironmentPressureDelta";
        /// <summary>
        /// Holds only the measured packet created in the constructor. The versions and config
        /// packets are not added, so Packets never exposes them.
        /// </summary>
        private readonly List<IPacket<byte>> _packets = new List<IPacket<byte>>();
        private double _environmentPressureDelta;
        /// <summary>
        /// Keyed by packet instance. Only the config packet is registered, in the constructor.
        /// </summary>
        private readonly PropertyMapper _mapper = new PropertyMapper();

        public TemperatureModule(IInstrument instrument, VersionsPacket1 versionsPacket, ConfigPacket configPacket)
        {
            _versionsPacket = versionsPacket;
            _configPacket = configPacket;
            // This packet belongs to the module itself, unlike the two packets passed in, and its
            // Id is set from SensorDataType.
            var packet = _measuredPacket = new MeasuredPacket<SensorSample>(4) { Id = (byte)SensorDataType.RawTemperatureMeasurementData};
            _packets.Add(packet);
            _measuredPacket.Updated += MeasuredPacketUpdated;
            _versionsPacket.Updated += VersionsPacketUpdated;
            _configPacket.Updated += PacketUpdated;
            // Pairs the module's EnvironmentPressureDelta setter and getter with the config
            // packet's PressureSensorOffset setter and getter. Because the delta setter recomputes
            // the corrected pressure, a mapped update also refreshes EnvironmentPressureCorrected.
            _mapper[_configPacket]
                .AddMap(d => EnvironmentPressureDelta = d, () => EnvironmentPressureDelta,
                    d => _configPacket.PressureSensorOffset = d, () => _configPacket.PressureSensorOffset);
            FlatParams = new FlatParams<byte>(this, instrument);
        }

        private void PacketUpdated(object sender, EventArgs e)
        {
            // Looks up the mapping by sender. Only the config packet subscribes this handler, and
            // it is the only registered key.
            _mapper[sender].ToOwner();
        }

        private void VersionsPacketUpdated(object sender, EventArgs e)
        {
            // Version packets with any other index are ignored and Updated is not raised for them.
            if (_versionsPacket.Index != 32) return;
            // Keeps the text from the first 'v' onward, so "ABC v1.2" becomes "v1.2". A string
            // without a 'v' yields an empty Version.
            Version = new string(_versionsPacket.Version.SkipWhile((c) => c != 'v').ToArray());
            RaiseUpdated(this);
        }

       private void MeasuredPacketUpdated(object sender, EventArgs e)
        {
            // Samples with Ttt below 1 are skipped, and Rrrrr codes outside 0–10 fall through the
            // switch unhandled. If a batch repeats a code, the later sample overwrites the earlier
            // one.
            foreach(var sample in _measuredPacket.Samples) { 
                if (sample.Ttt < 1) continue;
                switch (sample.Rrrrr) { 
                    case 0:
                        AdditionalChannel1 = sample.Value;
                        break;
                    case 1:
                        Adc1Support = sample.Value;
                        break;
                    case 2:
                        Adc1Ground = sample.Value;
                        break;
                    case 3:
                        IgnitionSpiral1 = sample.Value;
                        break;
                    case 4:
                        IgnitionSpiral2 = sample.Value;
                        break;
                    case 5:
                        EnvironmentTemperature = sample.Value;
                        break;
                    case 6:
                        V200 = sample.Value;
                        break;
                    case 7:
                        // Setting EnvironmentPressure also recomputes EnvironmentPressureCorrected
                        // from the current delta.
                        EnvironmentPressure = sample.Value;
                        break;
                    case 8:
                        AdditionalChannel2 = sample.Value;
                        break;
                    case 9:
                        Adc2Support = sample.Value;
                        break;
                    case 10:
                        Adc2Ground = sample.Value;
                        break;
                }
            }
            // Raised once per batch after all samples are applied, even when no sample matched a
            // channel.
            RaiseUpdated(this);
        }

       public IEnumerable<IPacket<byte>> Packets => _packets;

        public FlatParams<byte> FlatParams { get; private set; }

        /// <summary>
        /// Detaches only the packet handlers. Subscribers to Updated are left in place.
        /// </summary>
        public void Dispose()
        {
           _measuredPacket.Updated -= MeasuredPacketUpdated;
           _versionsPacket.Updated -= VersionsPacketUpdated;
           _configPacket.Updated -= PacketUpdated;
        }
      
        [MeasuredParameter]
        public string Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value); }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, whether or not the value actually changed.
        /// </summary>
        [MeasuredParameter]
        public double EnvironmentTemperature
        {
            get { return _environmentTemperature; }
            set
            {
                _environmentTemperature = value;
                RaisePropertyChanged("EnvironmentTemperature");
            }
        }

        [MeasuredParameter]
        public double EnvironmentPressure
        {
            get { return _environmentPressure; }
            set
            {
                _environmentPressure = value;
                RaisePropertyChanged("EnvironmentPressure");
                // Recomputed after the raw value is stored, so the sum uses the new pressure.
                UpdateEnvironmentPressure();
            }
        }
        /// <summary>
        /// Derived value. Anything written here directly is overwritten the next time the raw
        /// pressure or the delta is set.
        /// </summary>
        [MeasuredParameter(Alias = "EnvironmentPressure")]
        public double EnvironmentPressureCorrected
        {
            get { return _environmentPressureCorrected; }
            set { SetProperty(ref _environmentPressureCorrected, value, EnvironmentPressureCorrectedPropertyName); }
        }

        [MeasuredParameter]
        public double AdditionalChannel1
        {
            get { return _additionalChannel1; }
            set
            {
                SetProperty(ref _additionalChannel1, value);
            }
        }

        [MeasuredParameter]
        public double AdditionalChannel2
        {
            get { return _additionalChannel2; }
            set
            {
                SetProperty(ref _additionalChannel2, value);
            }
        }


        [MeasuredParameter]
        public double Adc1Support
        {
            get
            {
                return _adc1Support;
            }
            set
            {
                _adc1Support = value;
                RaisePropertyChanged("Adc1Support");
            }
        }

        [MeasuredParameter]
        public double Adc1Ground
        {
            get
            {
                return _adc1Ground;
            }
            set
            {
                _adc1Ground = value;
                RaisePropertyChanged("Adc1Ground");
            }
        }

        [MeasuredParameter]
        public double Adc2Support
        {
            get
            {
                return _adc2Support;
            }
            set
            {
                _adc2Support = value;
                RaisePropertyChanged("Adc2Support");
            }
        }

        [MeasuredParameter]
        public double Adc2Ground
        {
            get
            {
                return _adc2Ground;
            }
            set
            {
                _adc2Ground = value;
                RaisePropertyChanged("Adc2Ground");
            }
        }

        [MeasuredParameter]
        public double IgnitionSpiral1
        {
            get { return _ignitionSpiral1; }
            set
            {
                _ignitionSpiral1 = value;
                RaisePropertyChanged("IgnitionSpiral1");
            }
        }

        [MeasuredParameter]
        public double IgnitionSpiral2
        {
            get { return _ignitionSpiral2; }
            set
            {
                _ignitionSpiral2 = value;
                RaisePropertyChanged("IgnitionSpiral2");
            }
        }

        [MeasuredParameter]
        public double V200
        {
            get { return _v200; }
            set
            {
                _v200 = value;
                RaisePropertyChanged("V200");
            }
        }
        /// <summary>
        /// Fires after each measured batch and each version packet with index 32. Config packet
        /// updates do not raise it.
        /// </summary>
        public event Action<TemperatureModule> Updated;

        [MeasuredParameter]
        public double EnvironmentPressureDelta
        {
            get { return _environmentPressureDelta; }
            set
            {
                // The delta is stored before the recompute so the sum uses the new value. For
                // example, pressure 1000.0 with delta −2.5 gives 997.5.
                SetProperty(ref _environmentPressureDelta, value, EnvironmentPressureDeltaPropertyName);
                UpdateEnvironmentPressure();
            }
        }

        protected virtual void RaiseUpdated(TemperatureModule obj)
        {
            // The handler is copied to a local first so an unsubscribe between the null check and
            // the call cannot leave it null.
            var handler = Updated;
            if (handler != null) handler(obj);
        }

        private void UpdateEnvironmentPressure()
        {
            // A plain sum. With the initial delta of 0 the corrected value equals the raw
            // pressure.
            EnvironmentPressureCorrected = EnvironmentPressure + EnvironmentPressureDelta;
        }
    }
}

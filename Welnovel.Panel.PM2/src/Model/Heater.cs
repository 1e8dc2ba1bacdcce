/*
 * Models one numbered heater as four configurable parameters backed by slot Number - 1 of a shared
 * heaters packet, so heater 1 uses Heaters[0]. A PropertyMapper pairs each property with a field
 * of that slot. PacketUpdated runs the mapping's ToOwner, and TransferConfig runs ToMember. The
 * slot's type byte packs a heater category and a device subtype together. GetHeaters splits the
 * byte apart, and the writers recombine it with a bitwise OR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

namespace Welnovel.Panel.PM2.Model
{
    internal class Heater :
         NotifyPropertyChanged,
         INamedDevice<byte>,
         IConfigDevice
    {
        private const string Id = "Heater";
        private readonly PropertyMapper _mapper = new PropertyMapper();
        private readonly HeatersPacket _heatersPacket;

        public Heater(IInstrument instrument, int number, HeatersPacket heatersPacket)
        {
            Number = number;

            _heatersPacket = heatersPacket;
            _heatersPacket.Updated += PacketUpdated;

            // Each AddMap takes, in order, a property setter, a property getter, a packet-field
            // setter and a packet-field getter. HeaterType stores the category's position in the
            // enum, not its numeric value.
            _mapper[_heatersPacket]
                .AddMap(v => HeaterType = HeaterTypeToByte(v),
                        () => HeaterTypeFromByte((byte)HeaterType),
                        v => _heatersPacket.Heaters[number - 1].Type = (byte)((byte)v | HeatingDeviceType),
                        () => GetHeaters(_heatersPacket)[Number - 1].Key);
            // HeatingDeviceType is what remains of the type byte once the category is removed.
            // Both type writers OR the current category with the current subtype, so they produce
            // the same byte.
            _mapper[_heatersPacket]
                .AddMap(v => HeatingDeviceType = v,
                        () => HeatingDeviceType,
                        v => _heatersPacket.Heaters[number - 1].Type = (byte)((byte)HeaterTypeFromByte((byte)HeaterType) | v),
                        () => GetHeaters(_heatersPacket)[Number - 1].Value);
            _mapper[_heatersPacket]
                .AddMap(v => Power = v,
                        () => (byte)Power,
                        v => _heatersPacket.Heaters[number - 1].Power = v,
                        () => _heatersPacket.Heaters[number - 1].Power);
            _mapper[_heatersPacket]
                .AddMap(v => Resistance = v,
                        () => Resistance,
                        v => _heatersPacket.Heaters[number - 1].SpiralResistance = v,
                        () => _heatersPacket.Heaters[number - 1].SpiralResistance);

            // Any raised property change marks the shared packet as initialized.
            PropertyChanged += (sender, args) => _heatersPacket.IsInitialized = true;

            FlatParams = new FlatParams<byte>(this, instrument);
        }

        /// <summary>
        /// Returns the value's position in Enum.GetValues order, which is sorted by underlying
        /// value. An undefined value gives IndexOf's -1, which casts to 255.
        /// </summary>
        internal static byte HeaterTypeToByte(HeaterType heaterType)
        {
            return (byte) Enum.GetValues(typeof (HeaterType)).OfType<HeaterType>().ToList().IndexOf(heaterType);
        }

        /// <summary>
        /// Inverse of HeaterTypeToByte; positions past the end of the enum fall back to None, so
        /// 255 maps to None.
        /// </summary>
        internal static HeaterType HeaterTypeFromByte(byte value)
        {
            var list = Enum.GetValues(typeof (HeaterType)).OfType<HeaterType>().ToArray();
            if (list.Length <= value)
                return Welnovel.Panel.PM2.Model.HeaterType.None;

            return list[value];
        }

        /// <summary>
        /// Ranges are tested in order and the last match wins: 40 becomes Inlet, while 255 matches
        /// no range and stays None. The remainder is the type byte XORed with the category's
        /// underlying value.
        /// </summary>
        private static IList<KeyValuePair<HeaterType, byte>> GetHeaters(HeatersPacket heatersPacket)
        {
            var heaters = new List<KeyValuePair<HeaterType, byte>>();
            foreach (var heater in heatersPacket.Heaters)
            {
                var heaterType = Welnovel.Panel.PM2.Model.HeaterType.None;
                var type = (HeaterType) heater.Type;
                var code = (int) type;

                if (type == Welnovel.Panel.PM2.Model.HeaterType.None)
                    heaterType = Welnovel.Panel.PM2.Model.HeaterType.None;
                if (code >= 0 && code < 32)
                    heaterType = Welnovel.Panel.PM2.Model.HeaterType.Column;
                if (code >= 32 && code < 64)
                    heaterType = Welnovel.Panel.PM2.Model.HeaterType.Inlet;
                if (code >= 64 && code < 128)
                    heaterType = Welnovel.Panel.PM2.Model.HeaterType.SamplingValve;
                if (code >= 128 && code < 192)
                    heaterType = Welnovel.Panel.PM2.Model.HeaterType.Detector;
                if (code >= 192 && code < 255)
                    heaterType = Welnovel.Panel.PM2.Model.HeaterType.SwitchingValve;

                heaters.Add(new KeyValuePair<HeaterType, byte>(heaterType, (byte) ((byte) type ^ (byte) heaterType)));
            }

            return heaters;
        }

        /// <summary>
        /// Runs the owner-side mapping for whichever packet raised the event, then marks the shared
        /// packet initialized.
        /// </summary>
        private void PacketUpdated(object sender, EventArgs e)
        {
            _mapper[sender].ToOwner();
            _heatersPacket.IsInitialized = true;
        }

        [AssignedParameter]
        public int HeaterType
        {
            get { return _heaterType; }
            set { SetProperty(ref _heaterType, value); }
        }

        [AssignedParameter]
        public int HeatingDeviceType
        {
            get { return _heatingDeviceType; }
            set
            {
                // Negative subtypes are clamped to zero before storing, because the value is later
                // ORed into a byte.
                if (value < 0)
                    value = 0;
                SetProperty(ref _heatingDeviceType, value);
            }
        }

        [AssignedParameter]
        public int Power
        {
            get { return _power; }
            set { SetProperty(ref _power, value); }
        }

        [AssignedParameter]
        public double Resistance
        {
            get { return _resistance; }
            set { SetProperty(ref _resistance, value); }
        }

        public void Dispose()
        {
            _heatersPacket.Updated -= PacketUpdated;
        }

        /// <summary>
        /// Returns null; the heaters packet is shared and is not listed by this device.
        /// </summary>
        public IEnumerable<IPacket<byte>> Packets
        {
            get { return null; }
        }

        public FlatParams<byte> FlatParams { get; private set; }

        string INamedDevice<byte>.Id
        {
            get { return Id; }
        }

        public int Number { get; private set; }

        /// <summary>
        /// Pushes the four properties into this heater's packet slot through the field setters
        /// given to AddMap.
        /// </summary>
        public void TransferConfig()
        {
            _mapper[_heatersPacket].ToMember();
        }

        #region properties of object Heater

        private int _heaterType;
        private int _heatingDeviceType;
        private int _power;

        private double _resistance;

        #endregion
    }
}

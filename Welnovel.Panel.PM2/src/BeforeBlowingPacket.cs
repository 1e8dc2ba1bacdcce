/*
 * Holds the parameters of the packet with id 0x4D: a start-of-blowing byte, a blowing time, an
 * oven temperature, four makeup gas values, hydrogen and air, each as a change-notifying property.
 * Serialize passes these fields through a Wrapper in a fixed order, giving each one a getter and a
 * setter, so that order is the wire layout. Scaled values are multiplied going into the field and
 * divided coming out. After a pass with a ReaderWrapper, the Updated event fires once every field
 * has been assigned.
 */
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

using System;

namespace Welnovel.Panel.PM2
{
    public class BeforeBlowingPacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
    {
        private const int Id = 0x4D;

        /// <summary>
        /// Measured once per type by calling Length() on a default instance, so it follows whatever
        /// layout Serialize describes.
        /// </summary>
        private static readonly byte MaxLength = new Lazy<byte>(() => new BeforeBlowingPacket().Length()).Value;

        private byte _blowingAtStart;

        private double _blowingTime;

        private double _ovenTemperature;

        private double _makeupGas1;

        private double _makeupGas2;

        private double _makeupGas3;

        private double _makeupGas4;

        private double _hydrogen;

        private double _air;

        public byte BlowingAtStart
        {
            get => _blowingAtStart;
            set => SetProperty(ref _blowingAtStart, value);
        }

        public double BlowingTime
        {
            get => _blowingTime;
            set => SetProperty(ref _blowingTime, value);
        }

        public double OvenTemperature
        {
            get => _ovenTemperature;
            set => SetProperty(ref _ovenTemperature, value);
        }

        public double MakeupGas1
        {
            get => _makeupGas1;
            set => SetProperty(ref _makeupGas1, value);
        }

        public double MakeupGas2
        {
            get => _makeupGas2;
            set => SetProperty(ref _makeupGas2, value);
        }

        public double MakeupGas3
        {
            get => _makeupGas3;
            set => SetProperty(ref _makeupGas3, value);
        }

        public double MakeupGas4
        {
            get => _makeupGas4;
            set => SetProperty(ref _makeupGas4, value);
        }

        public double Hydrogen
        {
            get => _hydrogen;
            set => SetProperty(ref _hydrogen, value);
        }

        public double Air
        {
            get => _air;
            set => SetProperty(ref _air, value);
        }

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => BlowingAtStart, b => BlowingAtStart = b);
            // Time is carried in sixtieths: 2.5 becomes 150, and 150 comes back as 2.5. A UInt16
            // holds at most 65535, so 1092.25 is the largest time it can carry.
            wrapper.AsUInt16(() => BlowingTime * 60, d => BlowingTime = d / 60);
            // Oven temperature and the gas values below use tenths: 123.4 becomes 1234, giving a
            // range of 0 to 6553.5.
            wrapper.AsUInt16(() => OvenTemperature * 10, d => OvenTemperature = d / 10);
            wrapper.AsUInt16(() => MakeupGas1 * 10, d => MakeupGas1 = d / 10);
            wrapper.AsUInt16(() => MakeupGas2 * 10, d => MakeupGas2 = d / 10);
            wrapper.AsUInt16(() => MakeupGas3 * 10, d => MakeupGas3 = d / 10);
            wrapper.AsUInt16(() => MakeupGas4 * 10, d => MakeupGas4 = d / 10);
            wrapper.AsUInt16(() => Hydrogen * 10, d => Hydrogen = d / 10);
            wrapper.AsUInt16(() => Air * 10, d => Air = d / 10);

            // Updated is raised only on reads, after the last field is set, so handlers never see
            // a half-filled packet.
            if (wrapper is ReaderWrapper) PacketHelper.RaiseUpdated(Updated, this);
        }

        public event EventHandler Updated;

        /// <summary>
        /// The int constant 0x4D converts implicitly to byte here because it fits in a byte.
        /// </summary>
        byte IPacket<byte>.Id => Id;

        byte IPacket<byte>.MaxLength => MaxLength;
    }
}

/*
 * Holds ignition defaults for the packet with id 0x50: a hydrogen increment, four makeup gas
 * values, hydrogen, air and four flame increments. Serialize handles these eleven 16-bit fields in
 * declaration order, scaling only the makeup gases. It fires Updated once after a ReaderWrapper
 * pass. MaxLength comes from Length() on a default instance, so it tracks that layout.
 */
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

using System;

namespace Welnovel.Panel.PM2
{
    public class IgnitionDefaultPacket : NotifyPropertyChanged, IPacket<byte>, IBinarySerializable
    {
        /// <summary>
        /// Declared as byte here, while some packets use int constants. Both kinds feed the byte
        /// interface property.
        /// </summary>
        private const byte Id = 0x50;

        private static readonly byte MaxLength = new Lazy<byte>(() => new IgnitionDefaultPacket().Length()).Value;

        private double _hydrogenIncrement;

        private double _makeUpGas1;

        private double _makeUpGas2;

        private double _makeUpGas3;

        private double _makeUpGas4;

        private double _hydrogen;

        private double _air;

        private double _fid1FlameIncrement;

        private double _fid2FlameIncrement;

        private double _npdFlameIncrement;

        private double _fpd1FlameIncrement;

        public double HydrogenIncrement
        {
            get => _hydrogenIncrement;
            set => SetProperty(ref _hydrogenIncrement, value);
        }

        public double MakeUpGas1
        {
            get => _makeUpGas1;
            set => SetProperty(ref _makeUpGas1, value);
        }

        public double MakeUpGas2
        {
            get => _makeUpGas2;
            set => SetProperty(ref _makeUpGas2, value);
        }

        public double MakeUpGas3
        {
            get => _makeUpGas3;
            set => SetProperty(ref _makeUpGas3, value);
        }

        public double MakeUpGas4
        {
            get => _makeUpGas4;
            set => SetProperty(ref _makeUpGas4, value);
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

        public double Fid1FlameIncrement
        {
            get => _fid1FlameIncrement;
            set => SetProperty(ref _fid1FlameIncrement, value);
        }

        public double Fid2FlameIncrement
        {
            get => _fid2FlameIncrement;
            set => SetProperty(ref _fid2FlameIncrement, value);
        }

        public double NpdFlameIncrement
        {
            get => _npdFlameIncrement;
            set => SetProperty(ref _npdFlameIncrement, value);
        }

        public double Fpd1FlameIncrement
        {
            get => _fpd1FlameIncrement;
            set => SetProperty(ref _fpd1FlameIncrement, value);
        }

        public void Serialize(Wrapper wrapper)
        {
            // Sent unscaled, unlike the makeup gases that follow.
            wrapper.AsUInt16(() => HydrogenIncrement, d => HydrogenIncrement = d);
            // Makeup gases use tenths: 4.5 becomes 45, giving a range of 0 to 6553.5.
            wrapper.AsUInt16(() => MakeUpGas1 * 10, d => MakeUpGas1 = d / 10);
            wrapper.AsUInt16(() => MakeUpGas2 * 10, d => MakeUpGas2 = d / 10);
            wrapper.AsUInt16(() => MakeUpGas3 * 10, d => MakeUpGas3 = d / 10);
            wrapper.AsUInt16(() => MakeUpGas4 * 10, d => MakeUpGas4 = d / 10);
            // Hydrogen and Air are unscaled here, whereas the 0x4D packet sends its Hydrogen and
            // Air in tenths. Copying a value between the two packets therefore needs rescaling.
            wrapper.AsUInt16(() => Hydrogen, d => Hydrogen = d);
            wrapper.AsUInt16(() => Air, d => Air = d);
            // Each flame increment is likewise sent as it is, with no scale factor.
            wrapper.AsUInt16(() => Fid1FlameIncrement, d => Fid1FlameIncrement = d);
            wrapper.AsUInt16(() => Fid2FlameIncrement, d => Fid2FlameIncrement = d);
            wrapper.AsUInt16(() => NpdFlameIncrement, d => NpdFlameIncrement = d);
            wrapper.AsUInt16(() => Fpd1FlameIncrement, d => Fpd1FlameIncrement = d);

            // Raised only after reads, once all eleven fields hold their new values.
            if (wrapper is ReaderWrapper) PacketHelper.RaiseUpdated(Updated, this);
        }

        public event EventHandler Updated;

        byte IPacket<byte>.Id => Id;

        byte IPacket<byte>.MaxLength => MaxLength;
    }
}

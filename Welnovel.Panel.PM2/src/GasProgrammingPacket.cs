/*
 * Holds a programming table for one regulator under the packet id 0x4E. Several instances can
 * share that id and are told apart by their first byte, the regulator. SelectPacket reads that
 * byte and picks the matching instance, and IsEqualsWith compares two instances by regulator.
 * Serialize then handles the regulator, the division factor and the nine table values in that
 * order.
 */
using System.Collections.Generic;
using System.Linq;

using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.ParamsModelPresenter;

using System;

namespace Welnovel.Panel.PM2
{
    public class GasProgrammingPacket : NotifyPropertyChanged, IExtraIdPacket<byte>, IPacket<byte>, IBinarySerializable
    {
        private const int Id = 0x4E;

        private static readonly byte MaxLength = new Lazy<byte>(() => new GasProgrammingPacket().Length()).Value;

        private GasSensors _regulator;

        private double _divisionFactor;

        /// <summary>
        /// The Programming setter keeps this at exactly nine entries.
        /// </summary>
        private double[] _programming = new double[9];

        public GasSensors Regulator
        {
            get => _regulator;
            set => SetProperty(ref _regulator, value);
        }

        public double DivisionFactor
        {
            get => _divisionFactor;
            set
            {
                // NaN is stored as 0, so scaling by 100 in Serialize never starts from NaN.
                if (double.IsNaN(value) == true) value = 0;

                SetProperty(ref _divisionFactor, value);
            }
        }

        public double[] Programming
        {
            get => _programming;
            set
            {
                // Trims or pads to nine entries: 12 values keep the first nine, and 5 values get
                // four zeros appended.
                if (value.Length > 9) value = value.Take(9).ToArray();
                if (value.Length < 9) value = value.Concat(new double[9 - value.Length]).ToArray();
                SetProperty(ref _programming, value);
            }
        }

        public IPacket<byte> SelectPacket(IEnumerable<IPacket<byte>> source, Wrapper wrapper)
        {
            var regulator = GasSensors.MakeupGas1;
            // Reads the regulator byte. Back(1) then moves the wrapper back over it, so the
            // following Serialize starts at the regulator again.
            wrapper.AsByte(() => regulator, sensors => regulator = sensors);

            wrapper.Back(1);

            // Returns null when no instance in source has that regulator.
            return source
                .OfType<GasProgrammingPacket>()
                .FirstOrDefault(gp => gp.Regulator == regulator);
        }

        bool IExtraIdPacket<byte>.IsEqualsWith(IPacket<byte> packet)
        {
            return packet is GasProgrammingPacket other && other.Regulator == Regulator;
        }

        public void Serialize(Wrapper wrapper)
        {
            wrapper.AsByte(() => Regulator, sensors => Regulator = sensors);
            // The division factor is carried in hundredths: 12.34 becomes 1234.
            wrapper.AsUInt16(() => DivisionFactor * 100, d => DivisionFactor = d / 100);

            for (var i = 0; i < 9; i++)
            {
                var i1 = i;
                // Indices 0, 3 and 6 use sixtieths and the rest use tenths, so each group of three
                // is one ×60 value followed by two ×10 values. For example, 1.5 at index 0 becomes
                // 90. Element writes go straight into the array and bypass the Programming setter.
                if (i % 3 == 0)
                    wrapper.AsUInt16(() => Programming[i1] * 60, d => Programming[i1] = d / 60);
                else
                    wrapper.AsUInt16(() => Programming[i1] * 10, d => Programming[i1] = d / 10);
            }

            if (wrapper is ReaderWrapper) PacketHelper.RaiseUpdated(Updated, this);
        }

        public event EventHandler Updated;

        byte IPacket<byte>.Id => Id;

        byte IPacket<byte>.MaxLength => MaxLength;
    }
}

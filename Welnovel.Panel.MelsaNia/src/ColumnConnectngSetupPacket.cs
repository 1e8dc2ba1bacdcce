/*
 * Carries one column's connection setup: the column number, the inlet and detector positions and
 * an outlet pressure setting, laid out as four bytes followed by eight unused ones. Several of
 * these packets can coexist, one per column, so the column byte acts as an extra key. IsEqualsWith
 * matches packets by column, and SelectPacket peeks at the incoming first byte to pick which
 * stored packet should read the rest.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.MelsaNia.Helpers;
using Welnovel.Panel.MelsaNia.Model;

namespace Welnovel.Panel.MelsaNia {
    internal class ColumnConnectngSetupPacket : PacketBase, IExtraIdPacket {

        public const string ColumnPropertyName = "Column";
        public const string InletPropertyName = "Inlet";
        public const string DetectorPropertyName = "Detector";
        public const string ColumnOutletPressurePropertyName = "ColumnOutletPressure";

        private byte _column;
        private InletPosition _inlet;
        private DetectorPosition _detector;
        private ColumnOutletPressure _columnOutletPressure;

        protected override byte P { get { return 0x08; } }
        protected override byte C { get { return 0x25; } }

        public override void Serialize(Wrapper wrapper) {
            wrapper.AsByte(
                () => Column,
                b => Column = b);

            // Enum fields are written as their underlying byte and read back by a plain cast, so
            // an unknown byte value is kept as an unnamed enum value.
            wrapper.AsByte(
                () => (byte) Inlet,
                b => Inlet = (InletPosition) b);

            wrapper.AsByte(
                () => (byte) Detector,
                b => Detector = (DetectorPosition) b);

            wrapper.AsByte(
                () => (byte) ColumnOutletPressure,
                b => ColumnOutletPressure = (ColumnOutletPressure) b);
            wrapper.Skip(8);

            if (wrapper is ReaderWrapper) {
                RaiseUpdated();
            }
        }

        public byte Column {
            get { return _column; }
            set { SetProperty(ref _column, value, ColumnPropertyName); }
        }

        public InletPosition Inlet {
            get { return _inlet; }
            set { SetProperty(ref _inlet, value, InletPropertyName); }
        }

        public DetectorPosition Detector {
            get { return _detector; }
            set { SetProperty(ref _detector, value, DetectorPropertyName); }
        }

        public ColumnOutletPressure ColumnOutletPressure {
            get { return _columnOutletPressure; }
            set { SetProperty(ref _columnOutletPressure, value, ColumnOutletPressurePropertyName); }
        }

        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as ColumnConnectngSetupPacket;
            // Only Column is compared, so two packets for column 2 with different inlets count as
            // equal; null or another packet type gives false.
            return p != null && p.Column == Column;
        }

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper) {
            byte number = 0;
            // Reads the column byte, and Back(1) rewinds so the chosen packet's Serialize reads
            // its own Column first. If the first byte is 3, the result is the packet with Column
            // 3, or null if none exists.
            wrapper.AsByte(() => number, b => number = b);
            wrapper.Back(1);

            return source.OfType<ColumnConnectngSetupPacket>().FirstOrDefault(p => p.Column == number);
        }
    }
}

/*
 * Carries one column's type data as a 12-byte body: a number byte, a group byte, film thickness as
 * a 16-bit integer in hundredths, length as a 32-bit integer in thousandths, and an unscaled
 * 32-bit id. The scaling lambdas turn wire integers into doubles on reading and back on writing.
 * As in the other per-column packets, the column number keys IsEqualsWith and SelectPacket, so
 * each column keeps its own instance.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Common;
using Welnovel.Panel.MelsaNia.Helpers;

namespace Welnovel.Panel.MelsaNia {
    internal class ColumnTypePacket : PacketBase, IExtraIdPacket {

        public const string ColumnNumberPropertyName = "ColumnNumber";
        private byte _columnNumber;
        public const string ColumnGroupNoPropertyName = "ColumnGroupNo";
        private byte _columnGroupNo;
        public const string ColumnFilmThicknessPropertyName = "ColumnFilmThickness";
        private double _columnFilmThickness;
        public const string ColumnLengthPropertyName = "ColumnLength";
        private double _columnLength;
        public const string ColumnIdPropertyName = "ColumnId";
        private double _columnId;

        protected override byte P { get { return 0x08; } }
        protected override byte C { get { return 0x24; } }

        public override void Serialize(Wrapper wrapper) {
            wrapper.AsByte(
                () => ColumnNumber,
                b => ColumnNumber = b);

            wrapper.AsByte(
                () => ColumnGroupNo,
                b => ColumnGroupNo = b);

            // A film thickness of 0.25 goes out as 25, and 25 read back gives 0.25; values that
            // are not whole hundredths depend on how the wrapper converts the double.
            wrapper.AsUInt16(
                () => ColumnFilmThickness * 100,
                d => ColumnFilmThickness = d / 100);

            // A length of 30 goes out as 30000 and is divided by 1000 on reading.
            wrapper.AsUInt32(
                () => ColumnLength * 1000,
                d => ColumnLength = d / 1000);

            // Unlike the two fields before it, the id is sent without scaling even though it is
            // stored as a double.
            wrapper.AsUInt32(
                () => ColumnId,
                d => ColumnId = d);

            if (wrapper is ReaderWrapper) {
                RaiseUpdated();
            }
        }

        public byte ColumnNumber {
            get { return _columnNumber; }
            set { SetProperty(ref _columnNumber, value, ColumnNumberPropertyName); }
        }

        public byte ColumnGroupNo {
            get { return _columnGroupNo; }
            set { SetProperty(ref _columnGroupNo, value, ColumnGroupNoPropertyName); }
        }

        public double ColumnFilmThickness {
            get { return _columnFilmThickness; }
            set { SetProperty(ref _columnFilmThickness, value, ColumnFilmThicknessPropertyName); }
        }

        public double ColumnLength {
            get { return _columnLength; }
            set { SetProperty(ref _columnLength, value, ColumnLengthPropertyName); }
        }

        public double ColumnId {
            get { return _columnId; }
            set { SetProperty(ref _columnId, value, ColumnIdPropertyName); }
        }

        public bool IsEqualsWith(IPacket packet)
        {
            var p = packet as ColumnTypePacket;
            // Matching ignores every field but ColumnNumber.
            return p != null && p.ColumnNumber == ColumnNumber;
        }

        public IPacket SelectPacket(IEnumerable<IPacket> source, Wrapper wrapper) {
            byte number = 0;
            wrapper.AsByte(() => number, b => number = b);
            // Back(1) undoes the peek at the column number, so the selected packet's Serialize
            // starts at its first byte; no match yields null.
            wrapper.Back(1);

            return source.OfType<ColumnTypePacket>().FirstOrDefault(p => p.ColumnNumber == number);
        }
    }
}

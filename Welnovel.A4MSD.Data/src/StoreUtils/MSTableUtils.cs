/*
 * Saves, loads, patches and deep-copies an MSTable, an uncompressed index of data segments. The
 * layout is fixed: a 16-byte header, then 20 bytes per segment. The header is a mark, a one-byte
 * version, a one-byte data type, two four-byte sizes and a two-byte segment count. Because of the
 * fixed layout, UpdateSegmentInStream can rewrite one segment in place without rewriting the
 * table.
 */
using System;
using System.IO;

namespace Welnovel.A4MSD.Data.StoreUtils
{
    public static class MSTableUtils
    {
        internal const int Header = unchecked((int)0x534D3441); // "A4MS"
        internal const ushort Version = 1;

        public static void SaveToBinStream(MSTable table, Stream stream)
        {
            // MSBinaryWriter only flushes on dispose, so the caller's stream stays open and
            // positioned right after the table.
            using (var binWriter = stream.GetWriter())
            {
                binWriter.WriteMark(Header);
                binWriter.WriteEnum(Version);
                binWriter.WriteEnum(table.DataType);
                binWriter.Write(table.UncompressedSize);
                binWriter.Write(table.UncompressedSegmentLimit);

                // формат массива отдельных сегментов
                binWriter.WriteArray(table.Segments, segment => WriteDataSegment(binWriter, segment));
            }
        }

        /// <summary>
        /// Five 4-byte fields make 20 bytes per segment; the offset in UpdateSegmentInStream
        /// depends on this size and on the header size.
        /// </summary>
        private static void WriteDataSegment(BinaryWriter binWriter, DataSegment segment)
        {
            binWriter.Write(segment.StartTime);
            binWriter.Write(segment.EndTime);
            binWriter.Write(segment.Position);
            binWriter.Write(segment.RawCount);
            binWriter.Write(segment.RealCount);
        }
        public static void UpdateSegmentInStream(Stream stream, DataSegment segment, int index)
        {
            var pos = stream.Position;
            // Offsets count from the start of the stream, so the table must begin at position 0;
            // index 2 gives 16 + 2 * 20 = 56. The stored segment count is not changed, so index
            // must name an existing segment.
            stream.Position = 16L/* заголовок таблицы*/ + index * 4L * 5;
            using (var binWriter = stream.GetWriter())
            {
                WriteDataSegment(binWriter, segment);
            }
            // Restores the caller's position; the disposed writer has left the stream open.
            stream.Position = pos;
        }

        public static MSTable LoadFromBinStream(Stream stream)
        {
            using (var binReader = stream.GetReader())
            {
                binReader.CheckMark(Header);
                var version = binReader.ReadEnum();
                if (version > Version)
                    throw new MSDataException(string.Format("Версия сохранённой таблицы = {0} максимальная поддерживаемая версия = {1}", version, Version));
                var table = new MSTable();
                table.DataType = binReader.ReadEnum();
                // Only float scan data is supported; any other type code throws.
                if (table.DataType != DataType.Float)
                    throw new MSDataException(string.Format("Неизвестный тип данных сканов {0}", table.DataType));
                table.UncompressedSize = binReader.ReadUInt32();
                table.UncompressedSegmentLimit = binReader.ReadUInt32();
                //формат массива отдельных сегментов
                table.Segments = binReader.ReadArray(
                    () =>
                        new DataSegment
                        {
                            StartTime = binReader.ReadSingle(),
                            EndTime = binReader.ReadSingle(),
                            Position = binReader.ReadUInt32(),
                            RawCount = binReader.ReadUInt32(),
                            RealCount = binReader.ReadUInt32()
                        });
                return table;
            }
        }

        /// <summary>
        /// A deep copy: each segment is a new object, so changing the copy's segments leaves the
        /// source untouched.
        /// </summary>
        public static MSTable Clone(MSTable source)
        {
            var result = new MSTable
            {
                DataType = source.DataType,
                UncompressedSize = source.UncompressedSize,
                UncompressedSegmentLimit = source.UncompressedSegmentLimit,
            };
            var source2 = source.Segments;
            result.Segments = new DataSegment[source2.Length];
            for (var i = 0; i < source2.Length; i++)
            {
                result.Segments[i] = Clone(source2[i]);
            }
            return result;
        }

        private static DataSegment Clone(DataSegment source)
        {
            return new DataSegment
            {
                StartTime = source.StartTime,
                EndTime = source.EndTime,
                Position = source.Position,
                RawCount = source.RawCount,
                RealCount = source.RealCount,
            };
        }
    }
}

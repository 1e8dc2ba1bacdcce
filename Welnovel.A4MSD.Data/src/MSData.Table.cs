/*
 * Describes the header table of a stored data file: the data type, the uncompressed size and
 * segment limit, and an array of segments, each with a time range, a stream position and raw and
 * merged scan counts. Segment 0 locates the settings, segment 1 the device method and segment 2
 * the first block of scan data.
 */
using System.IO.Compression;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.Data
{
    public class MSTable
    {
        public int DataType { get; set; }

        public uint UncompressedSize { get; set; }
        public uint UncompressedSegmentLimit { get; set; }

        public DataSegment[] Segments { get; set; }

        public uint SettingsPosition
        {
            get { return Segments[0].Position; }
        }

        public uint DeviceMethodPosition
        {
            get { return Segments[1].Position; }
        }

        public uint DataPosition
        {
            get { return Segments[2].Position; }
        }
    }

    public class DataSegment
    {
        /// <summary>
        /// Matches the five 4-byte members below: two floats and three uints, 20 bytes in all.
        /// </summary>
        public const uint Size = 4 + 4 + 4 + 4 + 4;
        public float StartTime { get; set; }
        public float EndTime { get; set; }
        public uint Position { get; set; }
        public uint RawCount { get; set; }
        public uint RealCount { get; set; }
    }
}

/*
 * Reads and writes device flash through caller-supplied page reader and writer delegates.
 * FlashStorage turns those delegates into byte streams that start at any byte position and can
 * append or check a CRC-16. FlashSector lays fixed-size records of one type over a page range: a
 * header page, then an occupancy bit array, then the records. FlashCounters is one such record,
 * holding pump service counters and the device configuration. Flash takes the last partition and
 * lazily splits it into a tunes sector and a final 256-page counters sector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.Communication
{
    internal static class FlashSerializableExtension
    {
        /// <summary>
        /// FlashSector calls this on a fresh T to learn the record size, so every T must serialize
        /// to the same length. Flush before ToArray pushes any buffered bytes into the stream.
        /// </summary>
        internal static byte[] Serialize(this IFlashSerializable obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    obj.Write(writer);

                    writer.Flush();

                    return stream.ToArray();
                }
            }
        }
    }

    public class FlashConfiguration
    {
        public FlashIonSource IonSource { get; private set; }

        public FlashFlags Flags { get; private set; }

        /// <summary>
        /// Максимальное напряжение на умножителе для конкретной МСД. 
        /// </summary>
        public double MaxMultiplierVoltage => Flags.HasFlag(FlashFlags.Multiplier3000V) ? 3000 : 2500;

        /// <summary>
        /// The defaults give a plain ion source with no flags, and so a 2500 V multiplier limit.
        /// </summary>
        public FlashConfiguration(FlashIonSource ionSource = FlashIonSource.Usual, FlashFlags flags = FlashFlags.None)
        {
            IonSource = ionSource;
            Flags = flags;
        }
    }

    /// <summary>
    /// One 28-byte flash record: six UInt32 minute counts, two reserved bytes, then the ion source
    /// byte and the flags byte. Read and Write must keep this field order in step.
    /// </summary>
    public class FlashCounters : IFlashSerializable
    {
        internal const ushort Type = 0x00;

        private FlashConfiguration _configuration;

        /// <summary>
        /// Time from a fixed reference date to the moment the type is first initialised. It is
        /// computed once and does not grow while the process runs.
        /// </summary>
        internal static readonly TimeSpan Age = DateTime.UtcNow - new DateTime(2018, 1, 1);

        public TimeSpan TurboPumpOilCartridgeUse { get; set; }

        public TimeSpan TurboPumpBearingUse { get; set; }

        public TimeSpan ForelinePumpOilUse { get; set; }

        public TimeSpan ForelinePumpOilAge { get; set; }

        public TimeSpan VacuumFluidOfDiffusionPumpAge { get; set; }

        public TimeSpan OilFreeForelinePumpAge { get; set; }

        public FlashConfiguration Configuration
        {
            get { return _configuration; }
            // A null value is replaced by a default configuration, so Configuration is never null
            // after construction or Read.
            internal set { _configuration = value ?? new FlashConfiguration(); }
        }

        public static readonly TimeSpan MaxTurboPumpOilCartridgeUse = TimeSpan.FromHours(17500);

        public static readonly TimeSpan MaxTurboPumpBearingUse = TimeSpan.FromHours(35000);

        public static readonly TimeSpan MaxForelinePumpOilUse = TimeSpan.FromHours(3000);

        public static readonly TimeSpan MaxForelinePumpOilAge = 12d.FromMonths();

        public static readonly TimeSpan MaxVacuumFluidOfDiffusionPumpAge = 30d.FromMonths();

        public static readonly TimeSpan MaxOilFreeForelinePumpAge = 12d.FromMonths();

        /// <summary>
        /// Changes this instance in place: usage counters become reference minus the stored value,
        /// and age counters become Age minus the stored value. Example: a reference of 5000 h and a
        /// stored value of 1000 h give 4000 h. Applying it twice with the same reference restores
        /// the original values.
        /// </summary>
        internal FlashCounters Correct(TimeSpan reference)
        {
            TurboPumpOilCartridgeUse = reference - TurboPumpOilCartridgeUse;
            TurboPumpBearingUse = reference - TurboPumpBearingUse;
            ForelinePumpOilUse = reference - ForelinePumpOilUse;
            ForelinePumpOilAge = Age - ForelinePumpOilAge;
            VacuumFluidOfDiffusionPumpAge = Age - VacuumFluidOfDiffusionPumpAge;
            OilFreeForelinePumpAge = Age - OilFreeForelinePumpAge;

            return this;
        }

        /// <summary>
        /// The copy is shallow, so both instances share one FlashConfiguration.
        /// </summary>
        internal FlashCounters MemberwiseClone()
        {
            return (FlashCounters) base.MemberwiseClone();
        }

        void IFlashSerializable.Read(BinaryReader reader)
        {
            TurboPumpOilCartridgeUse = TimeSpan.FromMinutes(reader.ReadUInt32());
            TurboPumpBearingUse = TimeSpan.FromMinutes(reader.ReadUInt32());
            ForelinePumpOilUse = TimeSpan.FromMinutes(reader.ReadUInt32());
            ForelinePumpOilAge = TimeSpan.FromMinutes(reader.ReadUInt32());
            VacuumFluidOfDiffusionPumpAge = TimeSpan.FromMinutes(reader.ReadUInt32());
            OilFreeForelinePumpAge = TimeSpan.FromMinutes(reader.ReadUInt32());
            reader.ReadUInt16(); // Reserved

            // Both bytes are cast to the enums without range checks, so unknown values pass
            // through unchanged.
            Configuration = new FlashConfiguration((FlashIonSource)reader.ReadByte(), (FlashFlags)reader.ReadByte());
        }

        void IFlashSerializable.Write(BinaryWriter writer)
        {
            writer.Write(IntConverter.ToUInt32(TurboPumpOilCartridgeUse.TotalMinutes));
            writer.Write(IntConverter.ToUInt32(TurboPumpBearingUse.TotalMinutes));
            writer.Write(IntConverter.ToUInt32(ForelinePumpOilUse.TotalMinutes));
            writer.Write(IntConverter.ToUInt32(ForelinePumpOilAge.TotalMinutes));
            writer.Write(IntConverter.ToUInt32(VacuumFluidOfDiffusionPumpAge.TotalMinutes));
            writer.Write(IntConverter.ToUInt32(OilFreeForelinePumpAge.TotalMinutes));
            writer.Write((ushort)0x0000); // Reserved

            writer.Write((byte)Configuration.IonSource);
            writer.Write((byte)Configuration.Flags);
        }

        public FlashCounters()
        {
            // This goes through the setter, which installs the default configuration.
            Configuration = null;
        }

        /// <summary>
        /// Both turbo pump counters come from the pump value and the foreline oil counter from the
        /// oil value; the three age counters stay zero.
        /// </summary>
        public FlashCounters(VacuumCounters reference)
            : this()
        {
            TurboPumpOilCartridgeUse = reference.Pump;
            TurboPumpBearingUse = reference.Pump;
            ForelinePumpOilUse = reference.Oil;
        }
    }

    /// <summary>
    /// A half-open page range [StartPage, StopPage) with byte positions at 256 bytes per page.
    /// Example: startPage 256 and countPages 512 give StopPage 768, StartPosition 65536 and
    /// CountBytes 131072.
    /// </summary>
    public struct FlashPartition
    { 
        public readonly int StartPage;

        public readonly int StopPage;

        public int CountPages { get { return StopPage - StartPage; } }

        internal static int GetPosition(int page) => page * Flash.BytesPerPage;

        public int StartPosition { get { return GetPosition(StartPage); } }

        public int StopPosition { get { return GetPosition(StopPage); } }

        public int CountBytes { get { return GetPosition(CountPages); } }

        public FlashPartition(int startPage, int countPages)
        {
            StartPage = startPage;
            StopPage = startPage + countPages;
        }
    }

    internal partial class FlashSector<T>
        where T : IFlashSerializable, new()
    {
        /// <summary>
        /// Partition layout: the first page holds a CRC-checked header (record size, bit array
        /// length, record type), the bit array starts on the second page, and the records follow it
        /// back to back.
        /// </summary>
        private readonly FlashStorage _storage;

        private readonly FlashPartition _partition;

        /// <summary>
        /// The serialized length of a T plus two extra bytes per record.
        /// </summary>
        private readonly int _itemSize;

        private readonly ushort _itemType;

        private byte[] _itemBits;

        /// <summary>
        /// True when the bits were loaded from flash; false when they were freshly initialised.
        /// </summary>
        private bool _itemBitsLoaded;

        private byte[] ItemBits
        {
            get
            {
                if (_itemBits != null)
                {
                    return _itemBits;
                }

                // Set when the header has another record size or type, or no bit array. On erased
                // flash the size reads as 0xFFFFFFFF, which is -1, and so lands here.
                var isEmpty = false;

                try
                {
                    _storage.Read(_partition.StartPosition, true, reader => {
                        var itemSize = reader.ReadInt32();
                        var itemBitsSize = reader.ReadInt32();
                        var itemType = reader.ReadUInt16();

                        if (itemSize != _itemSize || itemType != _itemType || itemBitsSize <= 0)
                        {
                            isEmpty = true;

                            return;
                        }

                        _itemBits = new byte[itemBitsSize];
                    });
                }
                catch (InvalidDataException)
                {
                    // A CRC error is ignored once the header has been judged empty. A matching
                    // header with a bad CRC still throws.
                    if (!isEmpty)
                    {
                        throw;
                    }
                }

                if (isEmpty)
                {
                    InitItemBits();
                }
                else
                {
                    // The bit array is read without a CRC from the page after the header. A short
                    // read is an error.
                    _storage.Read(FlashPartition.GetPosition(_partition.StartPage + 1), false, reader =>
                    {
                        if (reader.Read(_itemBits, 0, _itemBits.Length) != _itemBits.Length)
                        {
                            throw new InvalidOperationException("Item bits reading error");
                        }
                    });

                    _itemBitsLoaded = true;
                }

                return _itemBits;
            }
        }

        private void InitItemBits()
        {
            // Each record costs its size in bytes plus one bit, so eight records need _itemSize *
            // 8 + 1 bytes. Dividing the space after the header page by that and rounding up gives
            // the length. Example: 30-byte counters in 256 pages give 65280 / 241 = 270.9, so 271
            // bytes.
            _itemBits = new byte[(int)Math.Ceiling((_partition.CountBytes - Flash.BytesPerPage) / (_itemSize * 8 + 1d))];

            for (var index = 0; index < _itemBits.Length; index++)
            {
                // Every byte starts as 0xFF, so all bits start set.
                _itemBits[index] = Flash.EmptyByte;
            }

            _itemBitsLoaded = false;
        }

        /// <summary>
        /// Returns the first index for which GetBitItem returns true, or -1 if there is none.
        /// Reading this loads ItemBits when needed.
        /// </summary>
        private int FreeItemIndex
        {
            get
            {
                var itemBits = ItemBits;

                var count = itemBits.GetBitCount();

                for (var index = 0; index < count; index++)
                {
                    if (itemBits.GetBitItem(index))
                    {
                        return index;
                    }
                }

                return -1;
            }
        }

        /// <summary>
        /// Example: with a 271-byte bit array and 30-byte records, index 2 lies 331 bytes into the
        /// second page.
        /// </summary>
        private int GetItemPosition(int index) => FlashPartition.GetPosition(_partition.StartPage + 1) + ItemBits.Length + _itemSize * index;

        public FlashSector(FlashStorage storage, FlashPartition partition, ushort itemType)
        {
            if (storage == null)
            {
                throw new ArgumentNullException(nameof(storage));
            }

            // && binds tighter than ||, so the start page must be sector-aligned, and the page
            // count must be whole sectors only when it is at least one sector. Example: a count of
            // 100 or 512 passes; 300 throws.
            if (partition.StartPage % Flash.PagesPerSector != 0 ||
                partition.CountPages % Flash.PagesPerSector != 0 && partition.CountPages >= Flash.PagesPerSector)
            {
                throw new ArgumentOutOfRangeException(nameof(partition));
            }

            _storage = storage;
            _partition = partition;
            _itemSize = new T().Serialize().Length + sizeof(ushort);
            _itemType = itemType;
        }

        /// <summary>
        /// Writes the header fields in the order the ItemBits getter reads them.
        /// </summary>
        private void Write(BinaryWriter writer)
        {
            writer.Write(_itemSize);
            writer.Write(ItemBits.Length);
            writer.Write(_itemType);
        }

        private void WriteItemBits(BinaryWriter writer)
        {
            writer.Write(ItemBits);
        }
    }

    /// <summary>
    /// Page numbers are cast to ushort, so only pages 0 to 65535 can be reached.
    /// </summary>
    internal class FlashStorage
    {
        private readonly Func<ushort, byte[]> _reader;

        private readonly Func<ushort, IEnumerable<byte>, bool> _writer;

        /// <summary>
        /// Example: 01 FF 02 FF FF gives 3; an all-0xFF page gives 0.
        /// </summary>
        private static int GetNonEmptyCount(IList<byte> bytes)
        {
            for (var length = bytes.Count - 1; length >= 0; length--)
            {
                if (bytes[length] != Flash.EmptyByte)
                {
                    return length + 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns null when the page read returns null and an empty string when the page is fully
        /// erased. Otherwise it returns dash-separated hex of the non-erased bytes, then a line
        /// with the same bytes as ASCII.
        /// </summary>
        public string DumpPage(int page)
        {
            var pageBytes = _reader((ushort)page);

            if (pageBytes == null)
            {
                return null;
            }

            var nonEmptyCount = GetNonEmptyCount(pageBytes);

            if (nonEmptyCount <= 0)
            {
                return string.Empty;
            }

            var stringBuilder = new StringBuilder();

            stringBuilder.Append(BitConverter.ToString(pageBytes, 0, nonEmptyCount));

            var asciiString = Encoding.ASCII.GetString(pageBytes, 0, nonEmptyCount);

            if (!string.IsNullOrEmpty(asciiString))
            {
                stringBuilder.AppendLine().Append(asciiString);
            }

            return stringBuilder.ToString();
        }

        public int Read(int position, bool useCrc16, Action<BinaryReader> read)
        {
            var crc16 = new Crc16();

            var stream = new PageReadStream(Flash.BytesPerPage, position, page => _reader((ushort)page));

            // Every byte the stream delivers, across page boundaries, is fed into the running CRC.
            stream.BytesProcessed += bytes => crc16.Add(bytes);

            using (var reader = new BinaryReader(stream))
            {
                read(reader);

                // crc16.Result is evaluated before ReadUInt16, so the CRC covers only the
                // callback's bytes and not the stored CRC.
                if (useCrc16 && crc16.Result != reader.ReadUInt16())
                {
                    throw new InvalidDataException("CRC error");
                }
            }

            // The count of bytes consumed, stored CRC included.
            return (int)(stream.Position - position);
        }

        public int Write(int position, bool useCrc16, Action<BinaryWriter> write)
        {
            var crc16 = new Crc16();

            var stream = new PageWriteStream(Flash.BytesPerPage, position, (page, bytes) => _writer((ushort)page, bytes),
                Flash.EmptyByte);

            stream.BytesProcessed += bytes => crc16.Add(bytes);

            using (var writer = new BinaryWriter(stream))
            {
                write(writer);

                if (useCrc16)
                {
                    // The CRC goes right after the payload, which is the layout Read checks.
                    writer.Write(crc16.Result);
                }
            }

            return (int)(stream.Position - position);
        }

        public FlashStorage(Func<ushort, byte[]> reader, Func<ushort, IEnumerable<byte>, bool> writer)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(nameof(reader));
            }

            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            _reader = reader;
            _writer = writer;
        }
    }

    public partial class Flash
    {
        private readonly ILogWriter _log;

        private readonly FrameContext _context;

        private readonly FlashStorage _storage;

        private readonly Lazy<FlashPartition> _partition;

        private readonly Lazy<FlashSector<Tune>> _tunesSector;

        private readonly Lazy<FlashSector<FlashCounters>> _countersSector;

        internal const int BytesPerPage = 256;

        internal const int PagesPerSector = 256;

        internal const byte EmptyByte = 0xFF;

        /// <summary>
        /// The highest ushort page number; Pages dumps it after the partition pages.
        /// </summary>
        private const int PartitionsPage = ushort.MaxValue;

        private List<FlashPartition> _partitions;

        public IEnumerable<KeyValuePair<int, string>> Pages
        {
            get
            {
                // Because this is an iterator, the lock is taken on the first MoveNext and held
                // until enumeration ends or the enumerator is disposed.
                lock (_storage)
                {
                    for (var page = _partition.Value.StartPage; page < _partition.Value.StopPage; page++)
                    {
                        yield return new KeyValuePair<int, string>(page, _storage.DumpPage(page));
                    }

                    yield return new KeyValuePair<int, string>(PartitionsPage, _storage.DumpPage(PartitionsPage));
                }
            }
        }

        /// <summary>
        /// Only log is checked here; FlashStorage checks reader and writer. No flash is touched
        /// until a lazy value is first used.
        /// </summary>
        public Flash(Func<ushort, byte[]> reader, Func<ushort, IEnumerable<byte>, bool> writer, FrameContext context,
            ILogWriter log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }

            _log = log;
            _context = context;
            _storage = new FlashStorage(reader, writer);

            // With no partitions, LastOrDefault gives a zero-length partition at page 0.
            _partition = new Lazy<FlashPartition>(() => Partitions.LastOrDefault());

            _tunesSector = new Lazy<FlashSector<Tune>>(() =>
            {
                // Tunes take the last partition minus its final 256 pages; BytesPerPage serves as
                // that page count. Example: start 512 and 1024 pages give tunes on pages 512 to
                // 1279.
                var partition = new FlashPartition(_partition.Value.StartPage, _partition.Value.CountPages - BytesPerPage);

                return new FlashSector<Tune>(_storage, partition, 0x00);
            });

            _countersSector = new Lazy<FlashSector<FlashCounters>>(() =>
            {
                // In the same example, the counters take pages 1280 to 1535, one sector.
                var partition = new FlashPartition(_partition.Value.StopPage - BytesPerPage, BytesPerPage);

                return new FlashSector<FlashCounters>(_storage, partition, FlashCounters.Type);
            });
        }

        /// <summary>
        /// Replaces the held entries with a UInt16 count followed by that many UInt16 start-page
        /// and page-count pairs, four bytes per entry.
        /// </summary>
        private void Read(BinaryReader reader)
        {
            _partitions.Clear();

            var partitionsCount = reader.ReadUInt16();

            for (var index = 0; index < partitionsCount; index++)
            {
                _partitions.Add(new FlashPartition(reader.ReadUInt16(), reader.ReadUInt16()));
            }
        }
    }
}

/*
 * Base for writers that store a sequence of scans after a header built in advance. The constructor
 * builds a per-scan classic-number map and, from the device method, an in-memory header holding
 * the segment table, settings and method. WriteHeaderTo copies that header out and binds the
 * output stream, and a derived class supplies the BinaryWriter. Each appended scan passes through
 * CheckData before its bytes are written and FinishScan is called. FinishSave closes any pending
 * discard pair, disposes the writer and calls OnFinished.
 */
using System.Collections.Generic;
using System.IO;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using System;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.Data
{
    /// <summary>
    /// Запись данных.
    /// </summary>
    public abstract class MSRecordBase
    {
        /// <summary>
        /// State of the last appended scan, used by CheckData and WriteFake to emit a filler copy
        /// of it.
        /// </summary>
        private ushort _prevNumSegment = 0;
        private float _prevTime;
        private ushort _prevNumScanInGroup;
        private short _prevClassicNumber = 0;

        /// <summary>
        /// Размер сегмента - 256kb.
        /// </summary>
        private const uint SegmentSize = 0x00040000;

        /// <summary>
        /// Таблица сегментов в данных.
        /// </summary>
        protected readonly MSTable _table = new MSTable();

        /// <summary>
        /// Поток занголовка.
        /// </summary>
        private readonly MemoryStream _headerStream = new MemoryStream();

        /// <summary>
        /// Выходной поток для записи данных.
        /// </summary>
        protected Stream _outStream;

        /// <summary>
        /// Специальный словарь для обработки прерывистого накопления
        /// Признак принадлежат ли спектры группе, в которой будет отброшен последний
        /// (что бы одновременно были 2 спектра с одинаковым номером)
        /// </summary>
        protected readonly Dictionary<uint, Int16> _dicNumScanInClassicMode = new Dictionary<uint, Int16>();

        protected MSRecordBase(A4MSDSettings settings, DeviceMethod deviceMethod)
        {
            IsCentroid = deviceMethod.IsCentroid;
            CalcHeaderInfo(settings, deviceMethod);
        }

        protected BinaryWriter BinWriter { get; private set; }

        /// <summary>
        /// Walks the generated scans once to fill the classic-number map and sum an upper size
        /// estimate. It then sizes the segment table and serializes table, settings and method into
        /// _headerStream. With no segments the header stays empty and the table gets no segments.
        /// </summary>
        private void CalcHeaderInfo(A4MSDSettings settings, DeviceMethod deviceMethod)
        {
            if (deviceMethod.Segments.Length == 0) return;

            // Предварительная генерация
            uint maxScanLength = 0;
            var generator = new MSDataGenerator(deviceMethod);
            
            // Фиксация всех спектров
            for (int i = 0; i < generator.Segments.Length; i++)
            {
                var segm = generator.Segments[i];
                uint beginSegmentLength = 0;
                
                Int16 prevNumber = -1;
                for (int j = 0; j < segm.Scans.Length; j++)
                {
                    var scan = segm.Scans[j];
                    
                    // Masking with Int16.MaxValue clears the sign bit, so stored numbers start
                    // non-negative and a minus sign can serve only as the discard flag.
                    Int16 scanNumber = (Int16) (scan.NumScanInClassicMode&Int16.MaxValue);
                    _dicNumScanInClassicMode[MSDHelper.GetScanId((uint) i, (uint) j)] = scanNumber;

                    // When two consecutive scans share a classic number, the earlier one is
                    // flagged by negating its entry. prevNumber starts at -1, which no masked
                    // number equals, so the first scan of a segment is never flagged.
                    if (prevNumber == scanNumber)
                    {
                        _dicNumScanInClassicMode[MSDHelper.GetScanId((uint)i, (uint)(j - 1))] = (Int16)(-scanNumber); // Установка признака отброса
                    }
                    prevNumber = scanNumber;

                    // SIM scans count as one mass, others as the rounded mass range; for example
                    // MinMass 50 and MaxMass 550.4 give 500. Profile sizes scale this by
                    // SamplesPerMass and round up.
                    uint massCount = scan.IsSim ? 1 : (uint)(System.Math.Round(scan.MaxMass - scan.MinMass));
                    beginSegmentLength += deviceMethod.IsCentroid
                                              ? CentroidScan.Size(massCount)
                                              : ProfileScan.Size((uint) System.Math.Ceiling(massCount*deviceMethod.SamplesPerMass));
                }
                // The length of one pass over the segment's scans, times the segment's Count,
                // gives that segment's share of the estimate.
                maxScanLength += beginSegmentLength * segm.Count;
            }

            // Размер сегмента
            _table.UncompressedSegmentLimit = SegmentSize;

            // Количество сегментов
            uint segmentCount = System.Math.Max(3, (uint)System.Math.Ceiling(maxScanLength/(double)_table.UncompressedSegmentLimit)+2);
            // segmentCount is at least 3, otherwise ceil(estimate / 256 KiB) + 2. For example an
            // estimate of 600000 bytes gives ceil(2.29) + 2 = 5 entries, with entries 0 to 2
            // receiving the header positions below.
            _table.Segments = new DataSegment[segmentCount];
            for (int i = 0; i < segmentCount; i++)
            {
                _table.Segments[i] = new DataSegment();
            }

            var tableSegment = _table.Segments[0];
            var settingsSegment = _table.Segments[1];
            var methodSegment = _table.Segments[2];

            // Тип данных - данные
            _table.DataType = 1;

            // The table is serialized first, before any positions are known. Each Position
            // recorded afterwards is the header offset where the next block begins, so
            // Segments[2].Position ends as the offset where scan data start.
            MSTableUtils.SaveToBinStream(_table, _headerStream);

            tableSegment.Position = (uint) _headerStream.Position;
            MSDSettingsUtils.SaveToBinStream(settings, _headerStream);

            settingsSegment.Position = (uint) _headerStream.Position;
            MSMethodUtils.SaveToBinStream(deviceMethod, _headerStream);

            methodSegment.Position = (uint) _headerStream.Position;
            // These calls write the now-known entries 0 to 2 back into the table already
            // serialized at the start of _headerStream.
            MSTableUtils.UpdateSegmentInStream(_headerStream, tableSegment, 0);
            MSTableUtils.UpdateSegmentInStream(_headerStream, settingsSegment, 1);
            MSTableUtils.UpdateSegmentInStream(_headerStream, methodSegment, 2);

            EstimatedDataLength = maxScanLength + (uint)_headerStream.Position;
        }

        internal static MSDException WrongTypeRegistartion() {return new MSDException("Не соотвествие скана заданному методу");}

        protected void WriteHeaderTo(Stream stream)
        {
            _headerStream.Position = 0;
            _headerStream.WriteTo(stream);
            // The stream is kept in _outStream so derived classes can write data segments into it
            // or rewrite the table later.
            stream.Flush();
            _outStream = stream;
        }

        protected void SetBinWriter(BinaryWriter binWriter)
        {
            BinWriter = binWriter;
        }

        /// <summary>
        /// Looks up the stored classic number for this scan; an unknown segment/scan pair throws
        /// from the dictionary indexer. If the previous scan was flagged for discard and this scan
        /// differs from it in absolute number or in segment, a filler scan with an empty payload is
        /// written first. The returned number can be negative, and callers write it as is.
        /// </summary>
        protected short CheckData(float time, ushort numSegment, ushort numScanInGroup)
        {
            var numClassic = _dicNumScanInClassicMode[MSDHelper.GetScanId(numSegment, numScanInGroup)];
            if (_prevClassicNumber < 0 && (System.Math.Abs(_prevClassicNumber) != System.Math.Abs(numClassic) || numSegment != _prevNumSegment))
            {
                WriteFake();
            }

            _prevTime = time;
            _prevNumSegment = numSegment;
            _prevNumScanInGroup = numScanInGroup;
            _prevClassicNumber = numClassic;

            return numClassic;
        }

        /// <summary>
        /// Repeats the previous scan's header with its number made positive and an empty payload.
        /// Profile records get a zero float before the zero count. The filler goes through
        /// FinishScan, so it raises Count.
        /// </summary>
        private void WriteFake()
        {
            MSRecordUtils.WriteScanInfo(BinWriter, _prevTime, _prevNumSegment, _prevNumScanInGroup, System.Math.Abs(_prevClassicNumber));
            if (!IsCentroid) BinWriter.Write(0.0f);
            BinWriter.WriteCount(0);

            FinishScan();
        }

        /// <summary>
        /// Count includes filler scans. Whether Flush reaches the stream depends on the writer,
        /// since MSBinaryWriterNoFlush ignores it.
        /// </summary>
        protected void FinishScan()
        {
            BinWriter.Flush();
            Count++;
        }

        protected virtual void OnFinished()
        {
        }

        public void FinishSave()
        {
            if (BinWriter != null)
            {
                // A flagged last scan has no follower, so its filler is written here, before the
                // writer is disposed.
                if (_prevClassicNumber < 0) WriteFake();
                BinWriter.Dispose();
            }
            OnFinished();
        }

        // Количество спектров.
        public int Count { get; private set; }

        /// <summary>
        /// Признак профильность записи.
        /// </summary>
        public bool IsCentroid { get; private set; }

        /// <summary>
        /// Ожидаемый размер потока данных.
        /// </summary>
        public uint EstimatedDataLength{ get; private set; }

        /// <summary>
        /// Фактический размер потока данных.
        /// </summary>
        public uint DataLength
        {
            get
            {
                // Reads the position of the writer's underlying stream. While BinWriter is null
                // this throws NullReferenceException.
                return (uint) BinWriter.BaseStream.Position;
            }
        }
    }

}

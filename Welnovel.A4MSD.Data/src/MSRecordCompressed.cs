/*
 * Writes scans as a series of separately gzip-compressed blocks, each tracked by one entry of the
 * segment table. BeginSave writes only the uncompressed header. The first Append opens a block at
 * the current output offset. A block closes once its uncompressed size estimate reaches the limit
 * after a positive-numbered scan. OnFinished closes the open block and rewrites the table at
 * offset 0 with the final positions, times and counts.
 */
using System.IO;
using System.IO.Compression;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;

namespace Welnovel.A4MSD.Data
{
    /// <summary>
    /// Сжимающая запись данных.
    /// </summary>
    public class MSRecordCompressed : MSRecordBase, IMSRecord
    {
        private uint _curRawScansCount;
        private uint _curRealScansCount;

        /// <summary>
        /// Текущий размер сегмента.
        /// </summary>
        private uint _curSegementSize;

        private uint _curSegmentNumber;

        /// <summary>
        /// Время для последнего спектра.
        /// </summary>
        private float _lastScanTime;

        /// <summary>
        /// Поток для сегмента.
        /// </summary>
        private Stream _buffer;


        /// <summary>
        /// Starts at 1 because StartDataSegment increments before use, so the first data block is
        /// table entry 2.
        /// </summary>
        public MSRecordCompressed(A4MSDSettings settings, DeviceMethod deviceMethod) : base(settings, deviceMethod) { _curSegmentNumber = 1;}

        /// <summary>
        /// Текущий размер сегмента.
        /// </summary>
        public uint CurSegementSize
        {
            get{ return _curSegementSize; }
        }

        /// <summary>
        /// Текущий сегмент данных.
        /// </summary>
        private DataSegment CurrentSegment
        {
            get{ return  _table.Segments[_curSegmentNumber];}
        }

        /// <summary>
        /// Начало сегмента данных.
        /// </summary>
        /// <param name="beginTime">Время начала записи.</param>
        private void StartDataSegment(float beginTime)
        {
            _curSegmentNumber++;

            var segment = CurrentSegment;
            segment.Position = (uint) _outStream.Position;
            segment.StartTime = beginTime;

            // The GZipStream is created with leaveOpen true, so disposing it at block end keeps
            // _outStream usable. The writer ignores Flush, so FinishScan after each scan does not
            // flush the compressor.
            _buffer = new GZipStream(_outStream, CompressionMode.Compress, true).GetBuffer();
            
            SetBinWriter(new MSBinaryWriterNoFlush(_buffer));
        }

        /// <summary>
        /// Стартует поток сегментов
        /// </summary>
        /// <param name="time"></param>
        private void ChekForStart(float time)
        {
            // A null writer means no block is open, either before the first scan or after
            // CheckForEndSegment closed one. The counters reset and a new block starts at this
            // scan's time.
            if (BinWriter == null)
            {
                _curSegementSize = 0;
                _curRawScansCount = 0;
                _curRealScansCount = 0;
                _lastScanTime = 0.0f;

                StartDataSegment(time);
            }
            _lastScanTime = time;
        }

        /// <summary>
        /// Конец сегмента данных.
        /// </summary>
        private void FinishDataSegment()
        {
            // The writer is cleared before disposal so the next append opens a new block. _buffer
            // is disposed after the writer that wraps it.
            var writer = BinWriter;
            if (writer != null)
            {
                var segment = CurrentSegment;
                segment.EndTime = _lastScanTime;
                segment.RawCount = _curRawScansCount;
                segment.RealCount = _curRealScansCount;
                SetBinWriter(null);
                writer.Dispose();
                _buffer.Dispose();
                _buffer = null;
            }
        }


        private void CheckForEndSegment()
        {
            // The limit is 256 KiB of estimated uncompressed data. The last table entry never
            // closes, so further data keeps going into it; for example with 5 entries, blocks use
            // indices 2, 3 and 4.
            if (_curSegementSize >=  _table.UncompressedSegmentLimit && _curSegmentNumber< _table.Segments.Length-1) 
            {
                FinishDataSegment();
            }
        }

        protected override void OnFinished()
        {
            FinishDataSegment();

            // Needs a seekable stream: the header's table is overwritten in place with the final
            // entries, and the stream is then disposed.
            _outStream.Position = 0;

            // Устанавливаем актуальную таблицу
            MSTableUtils.SaveToBinStream(_table, _outStream);
            _outStream.Dispose();
            _outStream = null;
        }
        
        public void BeginSave(Stream stream)
        {
            WriteHeaderTo(stream);
        }

        // Добавление скана центроидной записи.
        public void AppendCentroidScan(float time, ushort numSegment, ushort numScanInGroup, float[] values, float[] masses)
        {
            if (!IsCentroid) throw WrongTypeRegistartion();
            ChekForStart(time);
            var numClassic = CheckData(time, numSegment, numScanInGroup);

            MSRecordUtils.WriteScanInfo(BinWriter, time, numSegment, numScanInGroup, numClassic);
            MSRecordUtils.WriteCentroidData(BinWriter, values, masses);

            FinishScan();

            // Filler scans written inside CheckData raise Count but not these per-block counters
            // or the block size.
            _curRawScansCount++;
            _curSegementSize += CentroidScan.Size((uint)values.Length);  

            // Only positive numbers count as real scans and may close a block, so a block never
            // ends right after a scan flagged for discard.
            if (numClassic > 0)
            {
                _curRealScansCount++;
                CheckForEndSegment();
            }
        }

        // Добавление скана профильной записи.
        public void AppendProfileScan(float time, float samplesPerMass, float startMass, ushort numSegment, ushort numScanInGroup, float[] values)
        {
            if(IsCentroid) throw WrongTypeRegistartion();
            ChekForStart(time);
            var numClassic = CheckData(time, numSegment, numScanInGroup);
            
            MSRecordUtils.WriteScanInfo(BinWriter, time, numSegment, numScanInGroup, numClassic);
            MSRecordUtils.WriteProfileData(BinWriter, samplesPerMass, startMass, values);

            FinishScan();

            _curRawScansCount++;
            _curSegementSize += ProfileScan.Size((uint) values.Length);

            if (numClassic > 0)
            {
                _curRealScansCount++;
                CheckForEndSegment();
            }
        }
    }
}

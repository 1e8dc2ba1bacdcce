/*
 * Copies a source recording into a new destination file while its scans are read step by step. The
 * constructor copies the table, settings and device method, then leaves the input at the start of
 * the scan data. Each call to SetRawCount reads raw scans up to the requested count and writes
 * them into gzip-compressed data segments of the output. It gathers raw scans until one closes a
 * group, then merges that group and yields it. Two tables are kept: _table holds output positions
 * and is written back over the header by Finish, and _readTable holds source positions and is
 * changed only under a lock on itself. Finish or Dispose must run to close the last segment and
 * store the final table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Welnovel.A4MSD.Data.Scans;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;

namespace Welnovel.A4MSD.Data
{
    public class MSRecordProcess : IDisposable
    {
        private readonly string _sourceFileName;
        private readonly string _destFileName;
        private readonly MSTable _readTable;
        private int _rawScanProcessed;
        private Stream _inStream;
        private Stream _outStream;
        private readonly MSTable _table;
        private readonly A4MSDSettings _settings;
        private readonly DeviceMethod _deviceMethod;
        private MSBinaryWriter _binWriter;
        private Stream _buffer;
        private readonly BinaryReader _binReader;
        private uint _curRawScansCount;
        private uint _curRealScansCount;
        private uint _curSegementSize;
        private uint _curSegmentNumber;
        private float _lastScanTime;
        private readonly List<IScan> _buf;
        private int _scanNumber;

        public MSRecordProcess(string sourceFileName, string destFileName)
        {
            _sourceFileName = sourceFileName;
            _destFileName = destFileName;
            Stream inStream, outStream;
            _inStream = inStream = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read,
                FileShare.ReadWrite);
            _outStream = outStream = new FileStream(destFileName, FileMode.Create, FileAccess.Write,
                FileShare.Read);
            // The table is written now only to reserve its place at the start of the output;
            // Finish seeks back to position 0 and overwrites it once the segment positions and
            // counts are known.
            _table = MSTableUtils.LoadFromBinStream(inStream);
            MSTableUtils.SaveToBinStream(_table, outStream);
            inStream.Position = _table.SettingsPosition;
            _settings = MSDSettingsUtils.LoadFromBinStream(inStream);
            MSDSettingsUtils.SaveToBinStream(_settings, outStream);
            inStream.Position = _table.DeviceMethodPosition;
            _deviceMethod = MSMethodUtils.LoadFromBinStream(inStream);
            MSMethodUtils.SaveToBinStream(_deviceMethod, outStream);
            inStream.Position = _table.DataPosition;
            outStream.Flush();
            // Starts at 1 so that the first StartDataSegment increments it to 2, the slot that
            // DataPosition reads.
            _curSegmentNumber = 1;
            _binReader = new BinaryReader(inStream);
            _outStream = outStream;
            _rawScanProcessed = 0;
            // The clone keeps source positions, while _table is filled with output positions.
            _readTable = MSTableUtils.Clone(_table);
            // Holds raw scans until one with NumScanInClassicMode > 0 closes the group.
            _buf = new List<IScan>(10);
            _scanNumber = 0;
        }

        public string DestFileName
        {
            get { return _destFileName; }
        }

        public string SourceFileName
        {
            get { return _sourceFileName; }
        }

        /// <summary>
        /// While the input is still open, returns a view over the source built from _readTable.
        /// After Finish has nulled _inStream, it loads the finished output instead, through
        /// LoadFromFile, which looks for the destination name with its extension changed to .msdx.
        /// </summary>
        public IMSData GetMSData()
        {
            return _inStream != null
                ? (IMSData)new MSDataRecord(_readTable, _settings, _deviceMethod, _sourceFileName, _destFileName)
                : MSDataUtils.LoadFromFile(_destFileName);
        }

        public uint CurSegementSize
        {
            get { return _curSegementSize; }
        }

        /// <summary>
        /// Indexes straight into the segment array. CopyNextScan closes a segment early only while
        /// a later slot exists, so the next StartDataSegment stays in range; the last slot keeps
        /// growing past the limit.
        /// </summary>
        private DataSegment CurrentSegment
        {
            get { return _table.Segments[_curSegmentNumber]; }
        }

        private DataSegment CurrentReadSegment
        {
            get { return _readTable.Segments[_curSegmentNumber]; }
        }

        /// <summary>
        /// Opens the next data segment. In _table it records the output offset where the compressed
        /// data begins, and in _readTable, under its lock, the source offset of the scan that
        /// triggered it, both with the same start time.
        /// </summary>
        private void StartDataSegment(float beginTime, uint inStreamPosition)
        {
            _curSegmentNumber++;
            var s = CurrentSegment;
            s.Position = (uint)_outStream.Position;
            s.StartTime = beginTime;
            // ReSharper disable once InconsistentlySynchronizedField
            lock (_readTable)
            {
                var ss = CurrentReadSegment;
                ss.Position = inStreamPosition;
                ss.StartTime = beginTime;
            }

            // The GZipStream is created with leaveOpen true, so closing one segment's compressor
            // does not close the destination file.
            _buffer = MSUtilsCommon.GetBuffer(new GZipStream(_outStream, CompressionMode.Compress, true));
            _binWriter = new MSBinaryWriter(_buffer);
        }

        /// <summary>
        /// Does nothing when no segment is open. Otherwise it stores the end time and counts in
        /// _table, then disposes the writer before the buffer beneath it. Setting _binWriter to
        /// null makes ChekForStart open a fresh segment on the next scan.
        /// </summary>
        private void FinishDataSegment()
        {
            var bw = _binWriter;
            if (bw == null) return;
            var s = CurrentSegment;
            s.EndTime = _lastScanTime;
            s.RawCount = _curRawScansCount;
            s.RealCount = _curRealScansCount;
            _binWriter = null;
            bw.Dispose();
            _buffer.Dispose();
            _buffer = null;
        }

        /// <summary>
        /// A lazy iterator: nothing is read until it is enumerated. It yields only merged group
        /// scans, so it may yield fewer items than raw scans read, or none. For example, with 3
        /// processed and newCount 7, four raw scans are copied; if the sixth closes a group, one
        /// merged scan is yielded.
        /// </summary>
        public IEnumerable<IScan> SetRawCount(int newCount)
        {
            while (_rawScanProcessed < newCount)
            {
                var s = CopyNextScan();
                if (s != null)
                    yield return s;
            }
        }

        /// <summary>
        /// Reads one raw scan, writes it to the output and buffers it. It returns null unless this
        /// scan closes a group. In that case the buffered scans are merged into one scan that takes
        /// the next _scanNumber and the first buffered scan's begin time.
        /// </summary>
        private IScan CopyNextScan()
        {
            IScan scan = _deviceMethod.IsCentroid ? CopyNextCentroidScan() : (IScan)CopyNextProfileScan();
            _buf.Add(scan);
            _curRawScansCount++;
            if (scan.NumScanInClassicMode > 0)
            {
                scan = StoredSegment.Merge(_buf, _buf.Count, _buf.Sum(a => a.ArY.Length), _scanNumber++,
                    _buf[0].BeginTime);
                _buf.Clear();
                _curRealScansCount++;
                // ReSharper disable once InconsistentlySynchronizedField
                lock (_readTable)
                {
                    var s = CurrentReadSegment;
                    s.EndTime = _lastScanTime;
                    s.RawCount = _curRawScansCount;
                    s.RealCount = _curRealScansCount;
                }

                // Checked only after a group closes, so a group never spans two segments. For
                // example, with a limit of 1000 and a running size of 1040, the segment is closed
                // here and the next scan opens a new one.
                if (_curSegementSize >= _table.UncompressedSegmentLimit &&
                    _curSegmentNumber < _table.Segments.Length - 1)
                {
                    FinishDataSegment();
                }
            }
            else
            {
                scan = null;
            }

            // Counts every raw scan, merged or not; SetRawCount compares against this.
            _rawScanProcessed++;
            return scan;
        }

        /// <summary>
        /// Lazily opens a segment when none is open, first resetting the per-segment size, counts
        /// and last time, then records this scan's time as the latest.
        /// </summary>
        private void ChekForStart(float time, uint inStreamPosition)
        {
            if (_binWriter == null)
            {
                _curSegementSize = 0;
                _curRawScansCount = 0;
                _curRealScansCount = 0;
                _lastScanTime = 0;
                StartDataSegment((float)time, inStreamPosition);
            }

            _lastScanTime = (float)time;
        }

        private CentroidScan CopyNextCentroidScan()
        {
            // Captured before reading, so the read segment points at the start of this scan in the
            // source.
            var inStreamPosition = (uint)_inStream.Position;
            var s = MSRecordUtils.ReadCentroid(_binReader);
            ChekForStart(s.BeginTime, inStreamPosition);
            // Adds the uncompressed size, not the compressed size: a centroid scan with 100 points
            // adds 12 + 100 × 8 = 812.
            _curSegementSize += CentroidScan.Size((uint)s.Count);
            MSRecordUtils.WriteCentroid(_binWriter, s);
            return s;
        }

        private ProfileScan CopyNextProfileScan()
        {
            var inStreamPosition = (uint)_inStream.Position;
            var s = MSRecordUtils.ReadProfile(_binReader);
            ChekForStart(s.BeginTime, inStreamPosition);
            _curSegementSize += ProfileScan.Size((uint)s.Count);
            MSRecordUtils.WriteProfile(_binWriter, s);
            return s;
        }

        /// <summary>
        /// Runs its body only once, because _outStream is nulled afterwards; later calls, including
        /// Dispose, do nothing.
        /// </summary>
        public void Finish()
        {
            // ReSharper disable InconsistentlySynchronizedField
            lock (this)
            {
                if (_outStream != null)
                {
                    FinishDataSegment();
                    // Seeks back over the placeholder table written by the constructor.
                    _outStream.Position = 0;
                    MSTableUtils.SaveToBinStream(_table, _outStream);
                    _outStream.Dispose();
                    _inStream.Dispose();
                    _outStream = null;
                    _inStream = null;
                }
            }
            // ReSharper restore InconsistentlySynchronizedField
        }

        public void Dispose()
        {
            Finish();
        }
    }
}

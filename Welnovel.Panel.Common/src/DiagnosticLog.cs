/*
 * Records the raw and text traffic of one instrument to disk, under a folder per profile,
 * instrument and optional subfolder. Handlers subscribed to the instrument only copy data into
 * concurrent queues. A thread started in the constructor drains those queues, writing binary data
 * to .rx, .tx and .rxmsd files and text lines to Rx and Tx log writers. It takes per-target locks
 * that Close also takes before disposing each target. Binary files are opened only when
 * WriteBinaryLog is true at construction. At start, older files are compressed and expired ones
 * deleted in the background, and a timer raises Aged once the log has run for an hour.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Logger;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Common
{
    public class DiagnosticLog
    {
        #region Static area

        /// <summary>
        /// Read only in the constructor, so changing it affects logs created afterwards, not
        /// running ones.
        /// </summary>
        public static bool WriteBinaryLog { get; set; }

        private static string _logFolder;

        public static string BinaryLogFolder
        {
            get
            {
                if (string.IsNullOrEmpty(_logFolder))
                {
                    var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    // Path is CommonApplicationData\Welnovel\Logs\<entry assembly
                    // name>\DiagnosticLog. The entry assembly must exist, or this throws.
                    _logFolder = System.IO.Path.Combine(commonAppData, "Welnovel", "Logs",
                        System.IO.Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().GetName().CodeBase) ?? "",
                        "DiagnosticLog");
                }
                return _logFolder;
            }
        }

        public const string RxLogExtension = ".rx";
        public const string TxLogExtension = ".tx";
        public const string RxMsdLogExtension = ".rxmsd";

        /// <summary>
        /// Binary file names start with the creation time in this format; ClearOldFiles finds them
        /// through the matching ????-??-?? ??-??-?? pattern.
        /// </summary>
        public const string FileDateFormat = "yyyy-MM-dd HH-mm-ss";

        /// <summary>
        /// Replaces every invalid file-name or path character, plus the double quote, with a space,
        /// so a profile name "A:B" becomes the folder name "A B".
        /// </summary>
        public static string CorrectFileName(string fileName)
        {
            return Path.GetInvalidFileNameChars()
                .Concat(Path.GetInvalidPathChars()).Concat(new[] { '"', })
                .Aggregate(fileName, (current, c) => current.Replace(c.ToString(), " "));
        }
        #endregion

        #region Public area
        private readonly IDiagnosticLogSupport _instrument;
        private Stream _rxStream;
        private Stream _txStream;
        private Stream _rxMsdStream;
        private ILogWriter _textRxWriter;
        private ILogWriter _textTxWriter;
        /// <summary>
        /// Created only when binary logging is on; FinishRxStream reads it to stamp elapsed time at
        /// the end of the Rx streams.
        /// </summary>
        private readonly Stopwatch _rxStopWatch;
        private bool _disposed;
        
        /// <summary>
        /// Handlers enqueue here and Write dequeues on its own thread, so event delivery does not
        /// wait on disk writes.
        /// </summary>
        private readonly ConcurrentQueue<byte[]> _rxQueue = new ConcurrentQueue<byte[]>();
        private readonly ConcurrentQueue<byte[]> _txQueue = new ConcurrentQueue<byte[]>();
        private readonly ConcurrentQueue<byte[]> _msdRxQueue = new ConcurrentQueue<byte[]>();
        private readonly ConcurrentQueue<string> _rxTextQueue = new ConcurrentQueue<string>();
        private readonly ConcurrentQueue<string> _txTextQueue = new ConcurrentQueue<string>();
        
        private readonly DateTime _startTime = DateTime.Now;
        private readonly Timer _ageTimer;

        /// <summary>
        /// Once a log is older than this, CheckLogAge raises Aged. It is not a file retention
        /// limit; storeDays controls that.
        /// </summary>
        static readonly int _logLifeTime = 60; // minutes

        public DiagnosticLog(IDiagnosticLogSupport instrument, string profileName, string instrumentName, int storeDays, string subFolder = "")
        {
            // The writer thread runs from here until Close sets _disposed. Handlers are only
            // subscribed further down, so its first passes find empty queues.
            PanelThreadHelper.StartThread(Write, "DiagnosticLog " + profileName);

            // Log root is BinaryLogFolder\profile\instrument\subFolder, each part cleaned by
            // CorrectFileName; a null profile or instrument name becomes an empty segment.
            var root = System.IO.Path.Combine(BinaryLogFolder, CorrectFileName(profileName ?? ""), CorrectFileName(instrumentName ?? ""), CorrectFileName(subFolder) ?? "");
            var rxLogFolder = System.IO.Path.Combine(root, "Rx");
            var txLogFolder = System.IO.Path.Combine(root, "Tx");

            Directory.CreateDirectory(rxLogFolder);
            Directory.CreateDirectory(txLogFolder);

            _textRxWriter = LogManager.GetLogWriter(rxLogFolder, Flags.LogSuffix);
            _textTxWriter = LogManager.GetLogWriter(txLogFolder, Flags.LogSuffix);

            _instrument = instrument;

            var msdInstrment = instrument as IMsdSupport;
            var binaryFolder = System.IO.Path.Combine(root, "Binary");

            if (WriteBinaryLog)
            {
                Directory.CreateDirectory(binaryFolder);

                var dt = DateTime.Now;
                var file = System.IO.Path.Combine(binaryFolder, dt.ToString(FileDateFormat) + " bin " + Flags.LogSuffix);
                var checkFile = file + RxLogExtension;

                // If an .rx or .tx file with this timestamp already exists, the name moves on one
                // second at a time until both are free. For example, a second log created within
                // the same second gets a name one second later.
                while (File.Exists(checkFile) || File.Exists(file + TxLogExtension))
                {
                    dt = dt.AddSeconds(1);
                    file = System.IO.Path.Combine(binaryFolder, dt.ToString(FileDateFormat) + " bin " + Flags.LogSuffix);
                    checkFile = file + RxLogExtension;
                }

                _rxStopWatch = new Stopwatch();
                RxFileName = file + RxLogExtension;
                TxFileName = file + TxLogExtension;
                _rxStream = new FileStream(RxFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                _txStream = new FileStream(TxFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

                if (msdInstrment != null)
                {
                    if (msdInstrment.MsdProcessor != null)
                    {
                        // The MSD stream shares the base name. It is opened only when the
                        // instrument implements IMsdSupport and already has an MsdProcessor at
                        // this point.
                        _rxMsdStream = new FileStream(file + RxMsdLogExtension, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                        msdInstrment.MsdProcessor.DiagnosticsUpdated += RxMsd;
                    }
                }
                
                // Binary Rx and Tx handlers are attached only in binary mode, while the text
                // handlers below are attached in every case.
                instrument.DiagDataRx += Rx;
                instrument.DiagDataTx += Tx;

                _rxStopWatch.Start();
            }

            instrument.DiagDataTextRx += TextRx;
            instrument.DiagDataTextTx += TextTx;

            // Cleanup runs on work items so construction does not wait on disk scans. If the
            // Binary folder was never created, its enumeration throws and ClearOldFiles stops
            // quietly.
            PanelThreadHelper.QueueUserWorkItem(() => ClearOldFiles(binaryFolder, storeDays));
            ClearOldDiagnostics(rxLogFolder, storeDays);
            ClearOldDiagnostics(txLogFolder, storeDays);

            _ageTimer = new Timer(CheckLogAge);
            // The first check fires at once, then every 10 seconds until CheckLogAge or Close
            // disposes the timer.
            _ageTimer.Change(0, 10000);
        }

        private readonly object _txSync = new object();
        private readonly object _rxSync = new object();
        private readonly object _rxTextSync = new object();
        private readonly object _txTextSync = new object();
        private readonly object _rxMsdSync = new object();

        /// <summary>
        /// Polls every millisecond and drains each queue completely in turn: Rx, Tx, Rx text, Tx
        /// text, then MSD. Each write takes the lock that Close holds while disposing the same
        /// target, and flushes at once. Items still queued after Close nulls a target are discarded
        /// by the null checks.
        /// </summary>
        private void Write()
        {
            while (!_disposed)
            {
                Thread.Sleep(1);

                byte[] buff;
                while (_rxQueue.TryDequeue(out buff))
                {
                    lock (_rxSync)
                    {
                        if (_rxStream != null && buff != null)
                        {
                            _rxStream.Write(buff, 0, buff.Length);
                            _rxStream.Flush();
                        }
                    }
                }


                while (_txQueue.TryDequeue(out buff))
                {
                    lock (_txSync)
                    {
                        if (_txStream != null && buff != null)
                        {
                            _txStream.Write(buff, 0, buff.Length);
                            _txStream.Flush();
                        }
                    }
                }

                string text;
                while (_rxTextQueue.TryDequeue(out text))
                {
                    lock (_rxTextSync)
                    {
                        if (_textRxWriter != null)
                        {
                            _textRxWriter.Info(text);
                        }
                    }
                }
                while (_txTextQueue.TryDequeue(out text))
                {
                    lock (_txTextSync)
                    {
                        if (_textTxWriter != null)
                        {
                            _textTxWriter.Info(text);
                        }
                    }
                }

                while (_msdRxQueue.TryDequeue(out buff))
                {
                    lock (_rxMsdSync)
                    {
                        if (buff == null)
                        {
                            return;

                        }

                        if (_rxMsdStream != null)
                        {
                            _rxMsdStream.Write(buff, 0, buff.Length);
                            _rxMsdStream.Flush();
                        }
                    }
                }
            }
        }

        public string RxFileName { get; private set; }
        public string TxFileName { get; private set; }

        /// <summary>
        /// Appends a trailer: 0xC0, then the minutes since the binary streams opened as an 8-byte
        /// double in machine byte order, then 0xC1. With no stream or no stopwatch (binary logging
        /// off), nothing is written.
        /// </summary>
        private void FinishRxStream(Stream stream)
        {
            if (stream == null)
                return;

            var timer = _rxStopWatch;

            if (timer == null)
                return;

            stream.WriteByte((byte)0xC0); //Record Type - Timer

            //Timer value (time from start)
            stream.Write(BitConverter.GetBytes(timer.Elapsed.TotalMinutes), 0, 8);

            stream.WriteByte((byte)0xC1);
        }

        /// <summary>
        /// Raised by CheckLogAge on a timer thread after the log exceeds its lifetime.
        /// </summary>
        public event Action<DiagnosticLog> Aged;

        protected virtual void RaiseAged(DiagnosticLog obj)
        {
            var handler = Aged;
            if (handler != null) handler(obj);
        }


        /// <summary>
        /// Compares wall-clock minutes since construction with the limit. With 60 minutes, a check
        /// at 60 minutes 5 seconds raises Aged and disposes the timer, so Aged is raised once.
        /// Math.Abs also treats a clock set back by more than an hour as aged.
        /// </summary>
        private void CheckLogAge(object state)
        {
            if (Math.Abs((DateTime.Now - _startTime).TotalMinutes) <= _logLifeTime)
                return;

            RaiseAged(this);

            _ageTimer.Dispose();
        }

        #endregion

        #region Private area
        /// <summary>
        /// Sweeps a text log folder on a work item; failures in LogManager.Sweep are ignored.
        /// </summary>
        private void ClearOldDiagnostics(string folder, int days)
        {
            PanelThreadHelper.QueueUserWorkItem(
                () =>
                {
                    try
                    {
                        LogManager.Sweep(folder, false, days);
                    }
                    catch { }
                });
        }

        /// <summary>
        /// First gzips each timestamped .rx, .rxmsd and .tx file through Compress, which deletes
        /// the original; a file that a live log still holds open cannot be opened exclusively, so
        /// it throws and is skipped. Then each file in the folder, .gz archives included, is
        /// deleted once its last write is more than storeDays days old. With 7 days, a file written
        /// 7.5 days ago goes, and one written exactly 7 days ago stays.
        /// </summary>
        private void ClearOldFiles(string folder, int storeDays)
        {
            try
            {
                var fileSource = Directory.EnumerateFiles(folder, "????-??-?? ??-??-??*" + RxLogExtension)
                    .Concat(Directory.EnumerateFiles(folder, "????-??-?? ??-??-??*" + RxMsdLogExtension))
                    .Concat(Directory.EnumerateFiles(folder, "????-??-?? ??-??-??*" + TxLogExtension));

                foreach (var file in fileSource)
                {
                    try
                    {
                        Compress(file);
                    }
                    catch { }
                }

                foreach (var file in Directory.EnumerateFiles(folder))
                {
                    try
                    {
                        var older = File.GetLastWriteTime(file);
                        var tsOlder = new TimeSpan(older.Ticks);
                        var tsNow = new TimeSpan(DateTime.Now.Ticks);

                        if (tsNow.TotalDays - tsOlder.TotalDays > storeDays)
                            File.Delete(file);
                    }
                    catch { }
                }

            }
            catch { }
        }
        #endregion
        #region Closing

        /// <summary>
        /// Order matters: _disposed ends the writer loop after its current pass, and unsubscribing
        /// stops new data. Each stream or writer is then closed and nulled under the same lock
        /// Write uses. The Rx and MSD files get the timer trailer before closing; the Tx file does
        /// not. Any exception is logged rather than thrown.
        /// </summary>
        public void Close()
        {
            try
            {
                _disposed = true;
                if (_instrument != null)
                {
                    _instrument.DiagDataRx -= Rx;
                    _instrument.DiagDataTx -= Tx;
                    _instrument.DiagDataTextRx -= TextRx;
                    _instrument.DiagDataTextTx -= TextTx;

                    var msdSupport = _instrument as IMsdSupport;
                    if (msdSupport != null && msdSupport.MsdProcessor != null)
                    {
                        msdSupport.MsdProcessor.DiagnosticsUpdated -= RxMsd;
                    }
                }

                lock (_rxSync)
                {
                    if (_rxStream != null)
                    {
                        FinishRxStream(_rxStream);
                        _rxStream.Flush();
                        _rxStream.Close();
                        _rxStream.Dispose();
                        _rxStream = null;
                    }
                }



                lock (_txSync)
                {
                    if (_txStream != null)
                    {
                        _txStream.Flush();
                        _txStream.Close();
                        _txStream.Dispose();
                        _txStream = null;
                    }
                }

                lock (_rxMsdSync)
                {
                    if (_rxMsdStream != null)
                    {
                        FinishRxStream(_rxMsdStream);
                        _rxMsdStream.Flush();
                        _rxMsdStream.Close();
                        _rxMsdStream.Dispose();
                        _rxMsdStream = null;
                    }
                }

                lock (_rxTextSync)
                {
                    if (_textRxWriter != null)
                    {
                        _textRxWriter.Dispose();
                        _textRxWriter = null;
                    }
                }


                lock (_txTextSync)
                {
                    if (_textTxWriter != null)
                    {
                        _textTxWriter.Dispose();
                        _textTxWriter = null;
                    }
                }

                if (_ageTimer != null)
                {
                    _ageTimer.Dispose();
                }
                
            }
            catch (Exception ex)
            {
                EventsLogger.Error(this, ex, "{fb24cc7c-f5e3-494d-ae11-0e0ef8090283}");
            } 
        }

        #endregion
        #region handlers

        /// <summary>
        /// Copies the segment's bytes into a new array, so the queued data no longer depends on the
        /// caller's buffer. Nothing is queued while the binary stream is not open.
        /// </summary>
        private void Tx(IDiagnosticLogSupport diagnosticLogSupport, ArraySegment<byte> buffer)
        {
            if (_txStream != null)
            {
                _txQueue.Enqueue(buffer.Array.Skip(buffer.Offset).Take(buffer.Count).ToArray());
            }
        }

        private void Rx(IDiagnosticLogSupport diagnosticLogSupport, ArraySegment<byte> buffer)
        {
            if (_rxStream != null)
            {
                _rxQueue.Enqueue(buffer.Array.Skip(buffer.Offset).Take(buffer.Count).ToArray());
            }
        }

        private void RxMsd(ArraySegment<byte> buffer)
        {
            if (_rxMsdStream != null)
            {
                _msdRxQueue.Enqueue(buffer.Array.Skip(buffer.Offset).Take(buffer.Count).ToArray());
            }
        }

        /// <summary>
        /// Strips NUL characters and prefixes received lines with "&lt;&lt;-- " and sent lines
        /// (TextTx) with "--&gt;&gt; ", so both directions read apart in the logs.
        /// </summary>
        private void TextRx(IDiagnosticLogSupport diagnosticLogSupport, string text)
        {
            if (_textRxWriter != null)
            {
                _rxTextQueue.Enqueue("<<-- " + text.Replace("\0", ""));
            }
        }

        private void TextTx(IDiagnosticLogSupport diagnosticLogSupport, string text)
        {
            if (_textTxWriter != null)
            {
                _txTextQueue.Enqueue("-->> " + text.Replace("\0", ""));
            }
        }

        #endregion

        /// <summary>
        /// Writes filename.gz next to the source, so "x.rx" becomes "x.rx.gz", and returns that
        /// path. It returns null for a missing or empty file and makes no archive for it. The
        /// source is opened exclusively, so a file held by another handle throws. With delete set,
        /// the source is truncated while still held and then removed, even when it was empty.
        /// </summary>
        public static string Compress(string filename, bool delete = true)
        {
            if (!File.Exists(filename))
                return null;

            var outname = filename + ".gz";
            using (var fs = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                if (fs.Length > 0)
                {
                    using (var outStream = new FileStream(outname, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        using (var compressionStream = new GZipStream(outStream, CompressionMode.Compress))
                        {
                            fs.CopyTo(compressionStream, 8192);
                        }
                    }
                }
                else
                {
                    outname = null;
                }

                if (delete)
                {
                    fs.SetLength(0);
                }
            }

            if (delete)
            {
                File.Delete(filename);
            }

            return outname;
        }
    }
}

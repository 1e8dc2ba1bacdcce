using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Welnovel.Logger
{
    /// <summary>Forward reading and non-cached reading of log entries on a stream</summary>
    internal class StreamLogReader :
        IEnumerator<LogEntry>, IEnumerable<LogEntry>
    {
        /// <summary>Underlying stream (source)</summary>
        private readonly Stream _stream;
        /// <summary>Is the log compressed?</summary>
        private readonly bool _compress;
        /// <summary>The position to the beginning of the first entry</summary>
        private readonly long _position;
        /// <summary>The reader for the log entries on the stream</summary>
        private StreamReader _reader;
        /// <summary>The last read item</summary>
        private LogEntry _current;
        /// <summary>Was the underlying stream opened by this reader?</summary>
        private bool _ownsStream;

        /// <summary>Reads an entry from the log</summary>
        /// <remarks>
        /// The log entries are not cached and result from reading
        /// </remarks>
        /// <returns>TRUE - the entry is successfully read, FALSE - end of file</returns>
        /// <exception cref="System.IO.IOException">Stream reading error.</exception>
        bool IEnumerator.MoveNext()
        {
            // Any exception while reading or parsing ends the enumeration as if the log were
            // exhausted, so a malformed or unreadable stream simply yields fewer entries.
            try
            {
                string dateTime, level, thread, text;
                bool result = Read(out dateTime, out level, out thread, out text);
                _current = result ? new LogEntry(dateTime, level, thread, text) : null;
                return result;
            }
            catch
            {
                return false; // for check format
            }
        }
        /// <summary>Sets an enumerator to its initial position, which is before the first element in the collection.</summary>
        void IEnumerator.Reset()
        {
            // Rewinds to the position captured at construction, not to zero, so a log that starts
            // mid-stream is re-read from the same first entry.
            _stream.Position = _position;
            // A new reader is built on each reset; with compression a fresh GZipStream is needed
            // because decompression cannot resume from a rewound position.
            _reader = new StreamReader(_compress
                                           ? new GZipStream(_stream, CompressionMode.Decompress)
                                           : _stream);
            _current = null;
        }
        /// <summary>The last read item</summary>
        LogEntry IEnumerator<LogEntry>.Current { get { return _current; } }
        /// <summary>The last read item</summary>
        object IEnumerator.Current { get { return _current; } }

        /// <summary>Returns the enumerator that iterates through a collection</summary>
        /// <returns>The enumerator that iterates through a collection</returns>
        public IEnumerator<LogEntry> GetEnumerator()
        {
            ((IEnumerator)this).Reset();
            // The reader is its own enumerator, so two enumerations at once share one stream
            // position and interfere with each other.
            return this;
        }
        /// <summary>Returns the enumerator that iterates through a collection</summary>
        /// <returns>The enumerator that iterates through a collection</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>Releases unmanaged and - optionally - managed resources</summary>
        void IDisposable.Dispose()
        {
            if (_ownsStream)
                _stream.Dispose();
        }

        /// <summary>Reading the next entry in the log</summary>
        /// <param name="dateTime">Date and time of entry</param>
        /// <param name="level">log Level</param>
        /// <param name="thread">Thread</param>
        /// <param name="text">Text</param>
        /// <returns>TRUE - the reading is successful, FALSE - end of file</returns>
        /// <exception cref="System.IO.IOException">Stream reading error.</exception>
        protected bool Read(out string dateTime, out string level, out string thread, out string text)
        {
            string line;
            while (true)
            {
                // Outputs are cleared on every pass, so at end of file all four are null.
                text = thread = level = dateTime = null;
                line = _reader.ReadLine();
                if (line == null)
                    return false;

                // Blank lines are skipped rather than returned as empty entries.
                if (line.Length > 0)
                    break;
            }
            // The split is limited to four parts, so any '|' inside the message text stays in the
            // text. For "t|1 Main|Info|a|b" the text is "a|b".
            string[] parts = line.Split(new[] { '|' }, 4);
            if (parts.Length > 0) dateTime = parts[0];
            if (parts.Length > 1) thread = parts[1];
            if (parts.Length > 2) level = parts[2];
            // Reverses the writer's escaping: the two-character sequences \r and \n become real
            // line breaks again.
            if (parts.Length > 3) text = parts[3].Replace("\\r", "\r").Replace("\\n", "\n");
            // A line with fewer than three fields has no level and is reported as an Error entry.
            if (string.IsNullOrEmpty(level))
                level="Error";
            return true;
        }

        /// <summary>Create an instance of a stream reader</summary>
        /// <param name="stream">Extracted (underlying) stream with log entries</param>
        /// <param name="compress">Flag indicating that entries are compressed (stream compression archiver)</param>
        public StreamLogReader(Stream stream, bool compress = false)
        {
            _stream = stream;
            _compress = compress;
            // The start position is taken from the stream as handed in, so the caller must
            // position it at the first entry before constructing.
            _position = stream.Position;
        }
        /// <summary>Create an instance of a stream reader for the specified file</summary>
        /// <param name="filename">The name of the log file, from which you want to read entries</param>
        /// <param name="compress">Flag indicating that entries are compressed (stream compression archiver)</param>
        public StreamLogReader(string filename, bool compress = false)
            : this(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), compress)
        {
            _ownsStream = true;
        }
    }
}

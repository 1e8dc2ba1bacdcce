using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Welnovel.Logger
{
    /// <summary>Writing to the log file, network monitor, etc. (stream)</summary>
    internal class StreamLogWriter : ILogWriter, IDisposable
    {
        /// <summary>The underlying record flow</summary>
        private readonly StreamWriter _writer;
        /// <summary>Used to build a record</summary>
        private readonly StringBuilder _builder = new StringBuilder(4096);
        /// <summary>Flow of all with self-managed (.Net) </summary>
        private readonly int _threadId = Thread.CurrentThread.ManagedThreadId;

        /// <summary>The type of the last entry (used for working-limitation)</summary>
        private string _lastType;
        /// <summary>The position of the last entry (used for working-limitation)</summary>
        private long _lastPosition;

        public void Error(Exception exception)
        {
            Write("Error", exception.ToString());
        }

        public void Error(string format, params object[] arguments)
        {
            Write("Error", format, arguments);
        }

        public void Warn(string format, params object[] arguments)
        {
            Write("Warn", format, arguments);
        }

        public void Info(string format, params object[] arguments)
        {
            Write("Info", format, arguments);
        }

        public void Debug(string format, params object[] arguments)
        {
            Write("Debug", format, arguments);
        }

        public void Write(string level, string format, params object[] arguments)
        {
            WriteCollapsed(null, level, format, arguments);
        }

        public string Target { get; private set; }

        public void Dispose()
        {
            // Taking the lock makes disposal wait for any write in progress.
            lock (_writer) _writer.Dispose();
        }

        /// <summary>Make a recording with limited work</summary>
        /// <remarks>
        /// If a recording is made with the same non-NULL type as latest, it replaces the previous recording
        /// </remarks>
        /// <param name="type">Type of entries</param>
        /// <param name="level">Logging level</param>
        /// <param name="format">Formatted text</param>
        /// <param name="arguments">Text format arguments</param>
        public void WriteCollapsed(string type, string level, string format, params object[] arguments)
        {
            // The time is taken before the lock, so an entry's stamp can be earlier than one
            // written before it by another thread.
            DateTime time = DateTime.Now;
            Thread thread = Thread.CurrentThread;
            lock (_writer)
            {
                // A repeat of the same non-empty type truncates the stream back to where the
                // previous entry began, so the new entry overwrites it. This needs a seekable base
                // stream.
                if (_lastType == type && !string.IsNullOrEmpty(type))
                {
                    // The builder is always flushed at the end of each write, so the buffered data
                    // is already in the stream when it is cut.
                    _writer.BaseStream.SetLength(_lastPosition);
                }
                else
                {
                    // A different or empty type starts a new collapse run at the current end.
                    _lastPosition = _writer.BaseStream.Position;
                    _lastType = type;
                }

                _writer.Write(LogEntry.Convert(time));
                _writer.Write('|');
                _writer.Write(thread.ManagedThreadId);
                if (!string.IsNullOrEmpty(thread.Name))
                {
                    _writer.Write(" ");
                    _writer.Write(thread.Name);
                }
                else
                {
                    if (thread.ManagedThreadId == _threadId)
                    {
                        _writer.Write(" Main");
                    }
                    if (thread.IsThreadPoolThread)
                    {
                        _writer.Write(" Pool");
                    }
                }
                _writer.Write('|');
                _writer.Write(level);
                _writer.Write('|');
                // An empty format yields an entry with an empty text field.
                if (string.IsNullOrEmpty(format)) _writer.WriteLine();
                else
                {
                    _builder.Clear();
                    if (arguments.Length != 0)
                        _builder.AppendFormat(format, arguments);
                    else
                        _builder.Append(format);
                    // Line breaks are escaped so each entry occupies exactly one physical line,
                    // which the reader relies on when splitting lines.
                    _writer.WriteLine(_builder.Replace("\r", "\\r").Replace("\n", "\\n").ToString());
                }
                // Flushing after each entry keeps the file readable by concurrent readers and
                // keeps the truncation position accurate.
                _writer.Flush();
            }
        }

        /// <summary>Create an instance of the writer to the stream</summary>
        /// <param name="stream"></param>
        /// <param name="bufferSize">Buffer size, which promotes 2-pass writes (set 0 switches off buffering)</param>
        public StreamLogWriter(Stream stream, int bufferSize = 8192)
        {
            // Выставить буфер для ускорения записи
            if (bufferSize > 0)
                stream = new BufferedStream(stream, bufferSize);
            // Target is left null when the writer wraps a raw stream.
            _writer = new StreamWriter(stream);
        }
        /// <summary>Create an instance of the writer for the specified file</summary>
        /// <param name="filename"></param>
        /// <param name="bufferSize"></param>
        public StreamLogWriter(string filename, int bufferSize = 8192)
            : this(new FileStream(filename, FileMode.CreateNew, FileAccess.Write, FileShare.Read), bufferSize)
        {
            Target = filename;
        }
    }
}

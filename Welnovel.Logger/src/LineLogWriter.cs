using System;
using System.Text;
using System.Threading;

namespace Welnovel.Logger
{
    /// <summary>Writer messages to the set of lines in the std-target nice.</summary>
    /// <remarks>
    ///   This writer is used to support two special target:
    ///     - con - writes to the console (console)
    ///     - dbg - display messages in the debugger
    /// </remarks>
    internal class LineLogWriter : ILogWriter
    {
        /// <summary>Procedure to write a linet </summary>
        private readonly Action<string> _writeLine;
        /// <summary>Late initialized with thread ID</summary>
        /// <remarks>
        /// This is assumed that this wil be an object of the main thread.
        /// </remarks>
        private readonly int _threadId = Thread.CurrentThread.ManagedThreadId;

        /// <summary>Used to build a record</summary>
        private readonly StringBuilder _writer = new StringBuilder(4096);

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

        /// <summary>Lines go straight to their target: nothing to release.</summary>
        public void Dispose()
        {
        }

        public void WriteCollapsed(string type, string level, string format, params object[] arguments)
        {
            Thread thread = Thread.CurrentThread;
            // One shared builder serves all threads, so the whole record is built and emitted
            // under this lock.
            lock (_writer)
            {
                _writer.Clear();
                _writer.Append(thread.ManagedThreadId);
                if (!string.IsNullOrEmpty(thread.Name))
                {
                    _writer.Append(" ");
                    _writer.Append(thread.Name);
                }
                else
                {
                    // Unnamed threads are tagged by role; a pool thread that is also the
                    // constructing thread gets both " Main" and " Pool".
                    if (thread.ManagedThreadId == _threadId)
                    {
                        _writer.Append(" Main");
                    }
                    if (thread.IsThreadPoolThread)
                    {
                        _writer.Append(" Pool");
                    }
                }
                _writer.Append('|');
                _writer.Append(level);
                _writer.Append('|');
                // With no arguments the format is appended literally, so braces in a plain message
                // do not throw a FormatException.
                if (arguments.Length != 0)
                    _writer.AppendFormat(format, arguments);
                else
                    _writer.Append(format);
                // Carriage returns are dropped and each line break is followed by a tab, so
                // continuation lines appear indented under their entry. The type argument is
                // ignored here, so no collapsing happens.
                _writeLine(_writer.Replace("\r", string.Empty).Replace("\n", "\n\t").ToString());
            }
        }

        public LineLogWriter(Action<string> writerLine, string target)
        {
            _writeLine = writerLine;
            Target = target;
        }
    }
}

using System;

namespace Welnovel.Logger
{
    /// <summary>Write transaction support class</summary>
    public struct LogWriteTransaction : IDisposable
    {
        /// <summary>The writing procedure for messages begin/end transactions</summary>
        private readonly Action<string, object[]> _write;
        /// <summary>Message Format for BEGIN and END transaction</summary>
        private readonly string _format;
        /// <summary>The arguments to the message format</summary>
        private readonly object[] _arguments;

        // Releases all managed and unmanaged resources (automatically called at the closing of the brackets with the keyword "USING")
        void IDisposable.Dispose()
        {
            // Writes the closing line with the same format and arguments as the opening one. A
            // default instance has a null delegate, so disposing it throws.
            _write("END " + _format, _arguments);
        }

        /// <summary>Create a transaction structure for the log</summary>
        /// <param name="write">Procedure writing to log the beginning / end of a transaction</param>
        /// <param name="format">Transaction format</param>
        /// <param name="arguments">Arguments transaction format</param>
        public LogWriteTransaction(Action<string, object[]> write, string format, params object[] arguments)
        {
            _write = write;
            _format = format;
            _arguments = arguments;
            // The BEGIN line is written at construction, so the transaction starts as soon as the
            // struct is created.
            _write("BEGIN " + _format, _arguments);
        }
    }
}

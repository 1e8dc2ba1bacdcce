using System;

namespace Welnovel.Logger
{
    /// <summary>Dummy writer. Just pretending to be recording.</summary>
    /// <remarks>
    ///   This writer is used to support the special targets:
    ///     - nul - does not write anything;
    /// </remarks>
    internal class NullLogWriter : ILogWriter
    {
        /// <summary>
        /// Every member discards its input, including null arguments, so this writer can stand in
        /// for any target without checks.
        /// </summary>
        public void Error(Exception exception)
        {
        }

        public void Error(string format, params object[] arguments)
        {
        }

        public void Warn(string format, params object[] arguments)
        {
        }

        public void Info(string format, params object[] arguments)
        {
        }

        public void Debug(string format, params object[] arguments)
        {
        }

        public void Write(string level, string format, params object[] arguments)
        {
        }
        public void WriteCollapsed(string type, string level, string format, params object[] arguments)
        {
        }

        public string Target
        {
            // Reports the special target name that selects this writer.
            get { return "nul"; }
        }

        public void Dispose()
        {
        }
    }
}

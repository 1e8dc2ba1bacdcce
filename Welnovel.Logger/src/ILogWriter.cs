using System;

namespace Welnovel.Logger
{
    /// <summary>Writer abstract log</summary>
    public interface ILogWriter : IDisposable
    {
        /// <summary>Write a string at the level of "Error"</summary>
        /// <param name="exception"></param>
        void Error(Exception exception);
        /// <summary>Write a line using the format at the level of "Error"</summary>
        /// <param name="format"></param>
        /// <param name="arguments"></param>
        void Error(string format, params object[] arguments);
        /// <summary>Write a line using the format at the level of "Warning"</summary>
        /// <param name="format"></param>
        /// <param name="arguments"></param>
        void Warn(string format, params object[] arguments);
        /// <summary>Write a line using the format at the level of "Info"</summary>
        /// <param name="format"></param>
        /// <param name="arguments"></param>
        void Info(string format, params object[] arguments);
        /// <summary>Write a line using the format at the level of "Debug"</summary>
        /// <param name="format"></param>
        /// <param name="arguments"></param>
        void Debug(string format, params object[] arguments);
        /// <summary>Write a line using the format at the specified level of the log</summary>
        /// <param name="level">log level </param>
        /// <param name="format"></param>
        /// <param name="arguments"></param>
        void Write(string level, string format, params object[] arguments);
        /// <summary>Write a line using the format at the specified level of the log</summary>
        /// <remarks>
        /// If the type of the previous call and the current one - is not empty and matches,
        /// then the previous record will be replaced with current
        /// </remarks>
        /// <param name="type">Recording kind type</param>
        /// <param name="level">log Level</param>
        /// <param name="format"></param>
        /// <param name="arguments"></param>
        void WriteCollapsed(string type, string level, string format, params object[] arguments);
        /// <summary>Destination to record</summary>
        string Target { get; }
    }
}

using System;
using System.Reflection;

namespace Welnovel.Logger
{
    /// <summary>Some special log-writer</summary>
    public static class SpecialLogWriter
    {
        /// <summary>NUL (NULL) writer</summary>
        public static ILogWriter Null
        {
            // Each writer is created once on first access and shared afterwards.
            get { return LazyNull.Value; }
        }
        /// <summary>Debugger Output Writer</summary>
        public static ILogWriter Debug
        {
            get { return LazyDebug.Value; }
        }
        /// <summary>Standard Output Writer</summary>
        public static ILogWriter StdOut
        {
            get { return LazyStdOut.Value; }
        }
        /// <summary>with File writer by default</summary>
        public static ILogWriter File
        {
            get { return LazyFile.Value; }
        }

        /// <summary>Lazy initialization of a dummy logger</summary>
        private static readonly Lazy<ILogWriter> LazyNull =
            new Lazy<ILogWriter>(() => new NullLogWriter());
        /// <summary>Lazy initialization of the debugger output writer</summary>
        private static readonly Lazy<ILogWriter> LazyDebug =
            new Lazy<ILogWriter>(() => new LineLogWriter(s => { }, "dbg"));
        /// <summary>Lazy initialization of the standard output writer console</summary>
        private static readonly Lazy<ILogWriter> LazyStdOut =
            new Lazy<ILogWriter>(() => new LineLogWriter(Console.WriteLine, "con"));
        /// <summary>Lazy initialize file writer</summary>
        private static readonly Lazy<ILogWriter> LazyFile =
            new Lazy<ILogWriter>(() => LogManager.GetLogWriter((Assembly.GetEntryAssembly() ?? typeof(SpecialLogWriter).Assembly).GetName().Name, null));
    }
}

/*
 * Provides one shared log writer, created lazily for source "MSD" with the Suffix current at first
 * use. Suffix must therefore be set before Default is first read.
 */
using System;
using System.Collections.Generic;
using Welnovel.Logger;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.Communication
{
    public static class Log
    {
        private const string Source = "MSD";

        private static readonly Lazy<ILogWriter> LazyLog = new Lazy<ILogWriter>(() => LogManager.GetLogWriter(Source, Suffix));

        public static string Suffix { get; set; }

        public static int DaysToKeep { get; set; } = 30;

        /// <summary>
        /// Holds three frame ids, or none when the command line has the log_all_msd_frames key.
        /// </summary>
        public static List<byte> ExcludedReadableFrameIds { get; private set; } = new List<byte>(
            CommandLineParser.HasKey("log_all_msd_frames")
                ? new byte[0]
                : new byte[] { 0x03, 0x10, 0x06 });

        internal static ILogWriter Default => LazyLog.Value;

        static Log()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                // The sweep runs only if the writer was ever created.
                if (!LazyLog.IsValueCreated)
                {
                    return;
                }

                LogManager.Sweep(Source, false, DaysToKeep);
            };
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Threading;
using Welnovel.Logger;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Device;

namespace Welnovel.Msd.Tests
{
    /// <summary>
    /// The MSD stand-in on loopback, a private data root and log, and an initialised Msd.
    /// </summary>
    internal sealed class MsdSession : IDisposable
    {
        public readonly MsdDevice Device = new MsdDevice { DiagnosticInterval = 200 };
        /// <summary>
        /// A new Guid per session keeps leftover folders and logs of other runs apart.
        /// </summary>
        public readonly string DataRoot = Path.Combine(Path.GetTempPath(), "msd-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string LogSource = "MsdTests" + Guid.NewGuid().ToString("N");
        public readonly ILogWriter Log;
        public Communication.Msd Msd;

        public MsdSession(bool discovery = false, bool connect = true)
        {
            // A static, so sessions must not overlap; the test collection runs them one at a time.
            Analytic3DataPath.TmpRoot = DataRoot;
            Log = LogManager.GetLogWriter(LogSource);
            // Port 0 lets the system pick a free port; Device.Port then gives the one taken.
            Device.Start(IPAddress.Loopback, 0, discovery);
            if (connect)
                Msd = new Communication.Msd(new ConnectionInfo("127.0.0.1", Device.Port), Log);
        }

        /// <summary>
        /// Polls every 50 ms; gives false on timeout instead of throwing.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Up to three tries, 100 ms apart, for files still held open; any error other than
        /// IOException propagates.
        /// </summary>
        public static void DeleteLog(string source)
        {
            var path = Path.Combine(LogManager.RootPath, source);
            for (var i = 0; i < 3 && Directory.Exists(path); i++)
                try
                {
                    Directory.Delete(path, true);
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
        }

        public void Dispose()
        {
            // The client closes before the instrument it talks to.
            Msd?.Dispose();
            Device.Dispose();
            Analytic3DataPath.TmpRoot = null;
            // late frames of the closed session may still be logged for a moment
            Thread.Sleep(300);
            ((IDisposable)Log).Dispose();
            DeleteLog(LogSource);
            if (Directory.Exists(DataRoot))
                Directory.Delete(DataRoot, true);
        }
    }
}

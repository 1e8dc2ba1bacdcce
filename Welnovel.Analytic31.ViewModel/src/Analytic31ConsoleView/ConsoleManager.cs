// Analytic31ConsoleView: the service console window of Analytic 3.1 (its own assembly is not in the first
// commit). Analytic31View opens it by a typed key sequence and reads commands from it.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Analytic31ConsoleView
{
    /// <summary>
    /// Gives the windowed program a console: Show allocates it and joins Console to it, Hide frees it.
    /// Event is set once the console is ready for writing.
    /// </summary>
    public static class ConsoleManager
    {
        public static readonly ManualResetEvent Event = new ManualResetEvent(false);

        public static bool HasConsole
        {
            get { return GetConsoleWindow() != IntPtr.Zero; }
        }

        public static void Show()
        {
            if (!HasConsole)
            {
                AllocConsole();
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
                Console.SetIn(new StreamReader(Console.OpenStandardInput()));
            }
            Event.Set();
        }

        public static void Hide()
        {
            Event.Reset();
            if (HasConsole)
                FreeConsole();
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool AllocConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeConsole();

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();
    }
}

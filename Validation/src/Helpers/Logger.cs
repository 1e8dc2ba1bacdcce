using System;
using Welnovel.Logger;

namespace Validation.Helpers
{
    /// <summary>Writes the program's errors to its log (%ProgramData%\Welnovel\Logs, source "Validation").</summary>
    public static class Logger
    {
        private static readonly ILogWriter Log = LogManager.GetLogWriter("Validation");

        public static void Write(Exception exception)
        {
            Log.Error(exception);
        }
    }
}

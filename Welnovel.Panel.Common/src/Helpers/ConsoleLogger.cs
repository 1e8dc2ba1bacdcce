/*
 * Writes timestamped, level-tagged log lines to the console, wrapped in ANSI colour escape codes.
 * Every level method funnels into LogWithColor, which holds a lock so lines from different threads
 * are written whole. Direct passes no tag and null parameters, so its text is printed as is,
 * without timestamp or formatting.
 */
using System;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
    /// <summary>
    /// Console logger for mobile setups
    /// </summary>
    /// <remarks>
    /// Writes to standart Console.Out with colors specified, which is especially convenient under Mono
    /// </remarks>
    public class ConsoleLogger : IDirectLoggerAux, ILoggerAux
    {
        readonly bool _useColors;
        readonly object _lock = new object();

        public ConsoleLogger()
        {
            _useColors = true;
        }

        public void Warning(string message, params object[] parameters)
        {
            LogWithColor("[WAR]", message, parameters, "\u001b[33m");
        }

        public void Debug(string message, params object[] parameters)
        {
            LogWithColor("[DEB]", message, parameters, "\u001b[90m");
        }

        public void Direct(string message)
        {
            LogWithColor(null, message, null, "\u001b[32m");
        }

        public void Error(string message, params object[] parameters)
        {
            LogWithColor("[ERR]", message, parameters, "\u001b[31m");
        }

        public void Info(string message, params object[] parameters)
        {
            LogWithColor("[INF]", message, parameters, "\u001b[36m");
        }

        #region Helper methods

        private void LogWithColor(string prefix, string message, object[] parameters, string colorCode)
        {
            lock (_lock)
            {
                // Appended after each line so the colour does not carry into later console output.
                string reset = "\u001b[0m";
                string timePrefix = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}]";
                // Level methods called with no extra arguments still pass an empty array, not
                // null, so their message always goes through string.Format and a literal brace in
                // it throws FormatException.
                string formatted = parameters == null ? message : string.Format(message, parameters);

                if (_useColors)
                {
                    if (prefix != null)
                        Console.WriteLine(colorCode + timePrefix + " " + prefix + " " + formatted + reset);
                    else
                        Console.WriteLine(colorCode + formatted + reset);
                }
                else
                {
                    if (prefix != null)
                        Console.WriteLine(timePrefix + " " + prefix + " " + formatted);
                    else
                        Console.WriteLine(formatted);
                }
            }
        }

        #endregion
    }
}

/*
 * Forwards StaticLog events to a log writer at StorageHelper.LogPath and keeps the last exception
 * and a flag for whether any error message has arrived. Init must run before events are handled,
 * because the handler writes through _log.
 */
using System;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Logger;
using System.ComponentModel;

namespace Welnovel.PeripheryPlugin.Common
{
    /// <summary>
    /// Журналирование библиотек плагина
    /// </summary>
    public static class PeripheryLog
    {
        private static readonly object _lockObj = new object();

        private static ILogWriter _log;
        /// <summary>
        /// Задать значения по умолчанию, если не было задано
        /// </summary>
        public static void Init()
        {
            lock (_lockObj)
            {
                // The check runs under the lock, so repeated or concurrent calls subscribe only
                // once and each message is not logged twice.
                if (_log != null)
                    return;

                _log = LogManager.GetLogWriter(StorageHelper.LogPath);
                StaticLog.OnLog += StaticLog_OnLog;

                // Cleanup runs on a background worker, and its exceptions are swallowed, so a
                // failed sweep cannot stop initialisation.
                var bw = new BackgroundWorker();
                bw.DoWork += (sender, args) =>
                {
                    try
                    {
                        LogManager.Sweep(StorageHelper.LogPath, false, 7);
                    }
                    catch (Exception)
                    {

                    }
                };
                bw.RunWorkerAsync();
            }
        }
        /// <summary>
        /// Последнее исключение
        /// </summary>
        public static Exception LastException { get; private set; }

        /// <summary>
        /// Было сообщение об ошибке 
        /// </summary>
        public static bool HaveErrorMessage { get; private set; }

        static void StaticLog_OnLog(object sender, LogEventArgs args)
        {
            var ex = args.Exception;
            if (ex != null)
            {
                LastException = ex;
            }
            // Once set, the flag stays set. Any type containing "Error" in any case, such as
            // "CriticalError", sets it.
            if(!HaveErrorMessage)
            {
                if(args.Type.IndexOf("Error", StringComparison.InvariantCultureIgnoreCase)>=0)
                {
                    HaveErrorMessage = true;
                }
            }
            // An exception is always logged as an error, whatever its Type, and the Text is not
            // logged.
            if (ex != null)
            {
                _log.Error(ex);
            }
            else
            {
                // This match is exact and case-sensitive, so "error" goes to the default branch.
                switch (args.Type)
                {
                    case "Info":
                        _log.Info(args.Text);
                        break;
                    case "Error":
                        _log.Error(args.Text);
                        break;
                    default:
                        _log.Write(args.Type, args.Text);
                        break;
                }
            }
        }
    }
}

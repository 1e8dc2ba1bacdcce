/*
 * Passes the loader's log entries, state changes and progress updates to its events, and also
 * writes log text to an ILogWriter. The members are explicit interface implementations, reachable
 * only through an ILoadingLogService reference.
 */
using Welnovel.Logger;
using Welnovel.Periphery.FirmwareLoader.Client;
using Welnovel.Periphery.FirmwareLoader.Models.Load;

namespace Welnovel.Periphery.FirmwareLoader.Services
{
    /// <summary>
    ///     Сервис логирования процесса прошивки
    /// </summary>
    /// <inheritdoc cref="ILoadingLogService"/>  
    public class LoadingLogService: ILoadingLogService
    {
        /// <summary>
        ///    Запись в лог выполнения прошивки
        /// </summary>
        public event ILoadingLogService.LogHandler LogUpdated;
        /// <summary>
        ///    Прогресс прошивки обновился
        /// </summary>
        public event ILoadingLogService.ProgressHandler ProgressUpdated;

        /// <summary>
        ///    Состояние прошивки обновилось
        /// </summary>
        public event ILoadingLogService.StateHandler StateUpdated;

        /// <summary>
        ///    Новый прогресс прошивки в строковом формате
        /// </summary>
        public event ILoadingLogService.ProgressStringHandler ProgressStringUpdated;

        private readonly ILogWriter _logWriter;

        public LoadingLogService(ILogWriter logWriter)
        {
            _logWriter = logWriter;
        }

        void ILoadingLogService.WriteLog(string logLevel, string log)
        {
            // Every entry reaches the writer whatever its level. Only Info and Error also raise
            // LogUpdated, each with its own fixed value, so Debug lines stay out of the event.
            _logWriter.Write(logLevel, log);

            switch (logLevel)
            {
                case "Info":
                    LogUpdated?.Invoke(log, 0xFF00FF00u);
                    break;
                case "Error":
                    LogUpdated?.Invoke(log, 0xFFFF0000u);
                    break;
                
            }
            
        }

        void ILoadingLogService.UpdateState(UpdateState state)
        {
            StateUpdated?.Invoke(state);
        }

        void ILoadingLogService.UpdateProgress(LoadStatus status)
        {
            // Raises the text form first, then the object. For example, 2 of 8 blocks with 256 of
            // 1024 bytes sent reads "3/8 0.25Кб/1.00Кб 0/3", the first number being one past the
            // sent count; the decimal separator follows the current culture.
            ProgressStringUpdated?.Invoke(status.ToString());
            ProgressUpdated?.Invoke(status);
        }
    }
}

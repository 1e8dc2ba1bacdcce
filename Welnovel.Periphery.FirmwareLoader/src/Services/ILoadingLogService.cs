/*
 * Declares the logging and progress channel used during a load. WriteLog takes a level string such
 * as Debug, Info, Warn or Error, next to state and progress updates and events subscribers attach
 * to.
 */
using Welnovel.Periphery.FirmwareLoader.Client;
using Welnovel.Periphery.FirmwareLoader.Models.Load;

namespace Welnovel.Periphery.FirmwareLoader.Services
{
    public interface ILoadingLogService
    {
        event LogHandler LogUpdated;
        event ProgressStringHandler ProgressStringUpdated;
        event ProgressHandler ProgressUpdated;
        event StateHandler StateUpdated;
        void WriteLog(string logLevel, string status);
        void UpdateState(UpdateState state);
        void UpdateProgress(LoadStatus status);
        public delegate void LogHandler(string status, uint color = 0);
        public delegate void ProgressHandler(object status);
        public delegate void ProgressStringHandler(string progress);
        public delegate void StateHandler(object state);
    }
}

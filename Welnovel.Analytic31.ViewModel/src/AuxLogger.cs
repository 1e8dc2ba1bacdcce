/*
 * Adapts converter logging to StaticLog by putting a marker prefix in front of each message. Info
 * and Error go to the matching StaticLog calls, Debug and Warning are both sent as info with an
 * extra tag, and Direct messages are dropped.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Converter.Logger;

namespace Welnovel.Analytic31.ViewModel
{
    public class AuxLogger : ILoggerAux
    {
        private const string prefix = "@converter=> ";
        public void Info(string message, params object[] parameters)
        {
            StaticLog.LogInfo(prefix + message, parameters);
        }

        public void Error(string message, params object[] parameters)
        {
            StaticLog.LogError(prefix + message, parameters);
        }

        public void Debug(string message, params object[] parameters)
        {
            StaticLog.LogInfo("@converter=> debug=> " + message, parameters);
        }

        public void Warning(string message, params object[] parameters)
        {
            StaticLog.LogInfo("@converter=> warn=> " + message, parameters);
        }

        public void Direct(string message)
        {
        }
    }
}

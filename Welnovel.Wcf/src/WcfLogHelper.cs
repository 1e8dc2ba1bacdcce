using System;

namespace Welnovel.Wcf
{
    /// <summary>
    /// Where the WCF helpers log: a host hands in its logger once (Init), until then nothing is logged.
    /// </summary>
    public static class WcfLogHelper
    {
        private static Action<object, Exception, string, object[]> _error;
        private static Action<object, string, object[]> _info;

        public static void Init(Action<object, Exception, string, object[]> error, Action<object, string, object[]> info)
        {
            _error = error;
            _info = info;
        }

        internal static void Error(object owner, Exception exception, string message, params object[] parameters)
        {
            if (_error != null) _error(owner, exception, message, parameters);
        }

        internal static void Info(object owner, string message, params object[] parameters)
        {
            if (_info != null) _info(owner, message, parameters);
        }
    }
}

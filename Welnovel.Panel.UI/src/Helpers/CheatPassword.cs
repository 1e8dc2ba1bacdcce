using Welnovel.Converter.Logger;

namespace Welnovel.Panel.UI.Helpers
{
    /// <summary>
    /// Stands in for the trial licence server that the Panel asks for an instrument's activation
    /// password when the trial period is over; that server is not part of this product. It answers
    /// as a server that refuses: it gives no password, so the instrument stays locked.
    /// </summary>
    public static class CheatPassword
    {
        public static string TrialServerPassword()
        {
            EventsLogger.Info(typeof(CheatPassword).Name, "Сервер лицензий отказал: пароль не выдан.");
            return null;
        }
    }
}

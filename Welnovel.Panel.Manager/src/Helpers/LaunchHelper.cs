/*
 * Starts a panel executable and returns its Process, or null for an empty or nonexistent path.
 * With no logged-in user it starts the file directly under the service's own account. Otherwise it
 * starts the file in the logged-in user's session through ProcessLauncherHelper, using the file's
 * directory as the working directory.
 */
using Welnovel.Converter.Logger;
using System.Diagnostics;
using System.IO;

namespace Welnovel.Panel.Manager.Helpers
{
    internal static class LaunchHelper
    {
        public static Process Run(string file, string parameters)
        {
            if (string.IsNullOrEmpty(file))
            {
                return null;
            }
            if (!File.Exists(file))
            {
                return null;
            }
            var userName = ProcessLauncherHelper.GetLoggedInUserName();
            Process res;
            if (!ProcessLauncherHelper.IsAnyUserLogged())
            {
                EventsLogger.Info("LaunchHelper", "Запуск Панели от имени СИСТЕМЫ");

                res = Process.Start(file, parameters);
            }
            else
            {
                EventsLogger.Info("LaunchHelper", string.Format("Запуск панели {0} от имени пользователя", userName));

                res = ProcessLauncherHelper.LaunchUserProcess(file, parameters, Path.GetDirectoryName(file), true);

                // The launcher can return null, so Refresh is guarded. Refresh clears cached
                // process data before the caller reads it.
                if(res != null)
                    res.Refresh();
            }
                
            return res;
        }
    }
}

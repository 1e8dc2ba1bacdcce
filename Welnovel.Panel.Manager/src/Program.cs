/*
 * Service entry point: marks the process as the panel manager service in the global flags, then
 * runs ManagerSetrvice under the service control manager.
 */
using System.ServiceProcess;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Manager
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        static void Main()
        {
            // Set before ServiceBase.Run so the flag is in place before OnStart runs.
            GlobalFlagsManager.Instance.AppType = Panel.Common.Helpers.AppType.PanelManagerService;
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
			{
				new ManagerSetrvice()
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}

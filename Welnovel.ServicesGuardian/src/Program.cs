/*
 * Entry point: hands one GuardianService to ServiceBase.Run, which blocks until the service
 * control manager stops it.
 */
using System.ServiceProcess;

namespace Welnovel.ServicesGuardian
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
		{ 
			new GuardianService() 
		};
			ServiceBase.Run(ServicesToRun);
        }
    }
}

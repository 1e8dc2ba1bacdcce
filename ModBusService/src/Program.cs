/*
 * Entry point that hands a single Service instance to the Windows service control manager.
 */
using ModBusService;
using System.ServiceProcess;

namespace ModBusService
{
    internal static class Program
    {
        private static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] { new Service() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}

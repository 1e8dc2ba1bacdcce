// Stand-in for the Welnovel globals server, which is not in the repository: the service that the
// Globals libraries talk to. It hosts the duplex WCF services "GlobalSync" (GlobalCollection) and
// "SystemRunner" (GlobalExecutor) through Welnovel.Wcf, and answers the UDP 2108 queries of
// GlobalCommandsExecutor. Runs until Enter is pressed.
using System;
using Welnovel.Wcf;

namespace Welnovel.Globals.Service
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var globalSync = new WcfServer<IGlobalSync, GlobalSync>(new GlobalSync(), "GlobalSync");
            var systemRunner = new WcfServer<ISystemRunner, SystemRunner>(new SystemRunner(), "SystemRunner");
            using (new CommandsServer())
            {
                Console.WriteLine("Welnovel.Globals.Service: GlobalSync, SystemRunner, UDP {0}. Enter stops.", CommandsServer.ServerPort);
                Console.ReadLine();
            }
            systemRunner.Close();
            globalSync.Close();
        }
    }
}

// Stand-in for the SystemRunner service of the globals server (see Program.cs): runs processes, kills
// them and writes registry values for clients that lack the rights, with the rights of this process.
using System;
using System.Diagnostics;
using System.ServiceModel;
using Microsoft.Win32;

namespace Welnovel.Globals.Service
{
    [ServiceContract(CallbackContract = typeof(ISystemRunnerCallback))]
    public interface ISystemRunner
    {
        [OperationContract]
        void RunProcess(string file, string args, int waitForExitTimeout);

        [OperationContract]
        int RunProcessAsync(string file, string args);

        [OperationContract]
        void KillProcessByName(string processName);

        [OperationContract]
        void KillProcessById(int processId);

        [OperationContract]
        void SetRegistryValue(string key, string valueName, string value);
    }

    public interface ISystemRunnerCallback
    {
        [OperationContract]
        void Do();
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class SystemRunner : ISystemRunner
    {
        private static Process Start(string file, string args)
        {
            try
            {
                return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, CreateNoWindow = true });
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("{0} {1}: {2}", file, args, e.Message);
                return null;
            }
        }

        public void RunProcess(string file, string args, int waitForExitTimeout)
        {
            using (var process = Start(file, args))
            {
                if (process != null) process.WaitForExit(waitForExitTimeout);
            }
        }

        public int RunProcessAsync(string file, string args)
        {
            using (var process = Start(file, args))
            {
                return process != null ? process.Id : -1;
            }
        }

        public void KillProcessByName(string processName)
        {
            foreach (var process in Process.GetProcessesByName(processName))
            {
                process.Kill();
            }
        }

        public void KillProcessById(int processId)
        {
            Process.GetProcessById(processId).Kill();
        }

        public void SetRegistryValue(string key, string valueName, string value)
        {
            Registry.SetValue(key, valueName, value);
        }
    }
}

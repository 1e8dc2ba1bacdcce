/*
 * Windows service that, on start, stores its arguments and adds a file logger that switches files
 * daily and keeps ten days of logs. It then obtains the shared ModBus service manager instance.
 */
using System.Linq;
using System.ServiceProcess;
using Welnovel.Converter.Logger;
using Welnovel.ModBusWcfServer;
using ModBusService.Helpers;
using System.ComponentModel;
using Environment = System.Environment;

namespace ModBusService
{
    public class Service : ServiceBase
    {
        private ModBusServiceManager _serviceManager;
        private IContainer components;
        public Service()
        {
            InitializeComponent();
        }
        protected override void OnStart(string[] args)
        {
            // Start parameters take priority. When none are passed, the process's own command-line
            // arguments are used, skipping the first element, which is the executable path.
            ServiceParams.Args = args.Length > 0 ? args : Environment.GetCommandLineArgs().Skip(1).ToArray();
            EventsLogger.CreateFile = false;
            EventsLogger.AddAuxLogger(new GlobalLogWrapper(10));
            EventsLogger.Info(this, "Служба запущена.");
            _serviceManager = ModBusServiceManager.Instance;
        }

        protected override void OnStop()
        {
            EventsLogger.Info(this, "Служба остановлена.");
        }
        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

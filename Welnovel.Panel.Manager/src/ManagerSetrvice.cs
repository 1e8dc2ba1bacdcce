/*
 * Windows service host. On start it sends EventsLogger output to a log that rolls daily and keeps
 * ten days, routes WCF error and info logging through EventsLogger, and creates the ProfileManager
 * singleton, which loads the profiles and begins watching their folder. On stop it disposes that
 * manager, which ends file watching.
 */
using System.ComponentModel;
using System.ServiceProcess;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Manager.Helpers;
using GlobalLogWrapper = Welnovel.Panel.Manager.Helpers.GlobalLogWrapper;
using Welnovel.Wcf;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Manager
{
    public class ManagerSetrvice : ServiceBase
    {
        private ProfileManager _profileeManager;
        private IContainer components;

        public ManagerSetrvice()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            EventsLogger.CreateFile = false;
            // The aux logger must be registered before the first EventsLogger.Info call below so
            // that message reaches the file.
            EventsLogger.AddAuxLogger(new GlobalLogWrapper(10));
            EventsLogger.Info(this, "Служба запущена.");
            WcfLogHelper.Init(EventsLogger.Error, EventsLogger.Info);
            // Creating the singleton here loads all profile files and starts the folder watcher.
            _profileeManager = ProfileManager.Instance;
        }

        protected override void OnStop()
        {
            // Relies on OnStart having run; the field is only set there.
            _profileeManager.Dispose();
            EventsLogger.Info(this, "Служба остановлена.");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }
    }
}

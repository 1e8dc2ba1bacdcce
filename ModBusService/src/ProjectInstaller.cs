/*
 * Installer found through RunInstaller. It registers the process to run as LocalSystem and the
 * service as "ModBusService" with automatic start.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using ModBusService.Properties;

namespace ModBusService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceInstaller serviceInstaller;
        private ServiceProcessInstaller serviceProcessInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The display name and description both come from the same resource string. The installers
        /// are added with the process installer first, then the service installer.
        /// </summary>
        private void InitializeComponent()
        {
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();
            // 
            // serviceProcessInstaller
            // 
            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller.Password = null;
            serviceProcessInstaller.Username = null;
            // 
            // serviceInstaller
            // 
            serviceInstaller.Description = Resources.ProjectInstaller_ServiceName;
            serviceInstaller.DisplayName = Resources.ProjectInstaller_ServiceName;
            serviceInstaller.ServiceName = "ModBusService";
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            Installers.AddRange(new Installer[] {
                serviceProcessInstaller,
                serviceInstaller});
        }

        protected override void OnCommitted(System.Collections.IDictionary savedState)
        {
            base.OnCommitted(savedState);
        }
    }
}

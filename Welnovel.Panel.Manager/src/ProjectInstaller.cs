/*
 * Installer found through RunInstaller(true). It registers the service as PanelManagerService
 * under the LocalSystem account with automatic start, and gives it the same display name and
 * description.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Welnovel.Panel.Manager
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller ManagerServiceProcessInstaller;
        private ServiceInstaller ManagerServiceInstaller;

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

        private void InitializeComponent()
        {
            ManagerServiceProcessInstaller = new ServiceProcessInstaller();
            ManagerServiceInstaller = new ServiceInstaller();
            ManagerServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
            ManagerServiceProcessInstaller.Password = null;
            ManagerServiceProcessInstaller.Username = null;
            ManagerServiceInstaller.Description = "Служба запуска панелей управления ";
            ManagerServiceInstaller.DisplayName = "Служба запуска панелей управления ";
            ManagerServiceInstaller.ServiceName = "PanelManagerService";
            ManagerServiceInstaller.StartType = ServiceStartMode.Automatic;
            Installers.AddRange(new Installer[]
            {
                ManagerServiceProcessInstaller,
                ManagerServiceInstaller
            });
        }
    }
}

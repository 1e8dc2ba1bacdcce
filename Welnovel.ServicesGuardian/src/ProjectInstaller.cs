/*
 * Installer found by installutil through RunInstaller(true). It registers the service as
 * "GuardianService" under LocalSystem with automatic start, and takes the display name and
 * description from the ProjectInstaller_ServiceName resource.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using Welnovel.ServicesGuardian.Properties;

namespace Welnovel.ServicesGuardian
{
	[RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		private IContainer components;

		public ServiceProcessInstaller GuardianServiceProcessInstaller;

		public ServiceInstaller GuardianServiceInstaller;

		public ProjectInstaller()
		{
			InitializeComponent();
		}

		private void GuardianServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.GuardianServiceProcessInstaller = new ServiceProcessInstaller();
			this.GuardianServiceInstaller = new ServiceInstaller();
			// 
			// GuardianServiceProcessInstaller
			// 
			this.GuardianServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
			this.GuardianServiceProcessInstaller.Password = null;
			this.GuardianServiceProcessInstaller.Username = null;
			// 
			// GuardianServiceInstaller
			// 
			this.GuardianServiceInstaller.Description = Resources.ProjectInstaller_ServiceName;
			this.GuardianServiceInstaller.DisplayName = Resources.ProjectInstaller_ServiceName;
			this.GuardianServiceInstaller.ServiceName = "GuardianService";
			this.GuardianServiceInstaller.StartType = ServiceStartMode.Automatic;
			this.GuardianServiceInstaller.AfterInstall += new InstallEventHandler(this.GuardianServiceInstaller_AfterInstall);
			// 
			// ProjectInstaller
			// 
			this.Installers.AddRange(new Installer[] {
				this.GuardianServiceProcessInstaller,
				this.GuardianServiceInstaller});
		}
	}
}

/*
 * Windows service that, on start, sends log output through a GlobalLogWrapper keeping three days
 * of logs and starts the ServicesWatcher background loop; on stop it only clears the watcher's
 * running flag.
 */
using System.ComponentModel;
using System.ServiceProcess;
using Welnovel.Converter.Logger;
using Welnovel.ServicesGuardian.Helpers;

namespace Welnovel.ServicesGuardian
{
	public class GuardianService : ServiceBase
	{
		private IContainer components;

		public GuardianService()
		{
			InitializeComponent();
		}

		protected override void OnStart(string[] args)
		{
			EventsLogger.CreateFile = false;
			// Logging is set up before ServicesWatcher.Start so the watcher's first messages reach
			// this logger.
			EventsLogger.AddAuxLogger(new GlobalLogWrapper(3, "GuardianService"));
			ServicesWatcher.Start();
			EventsLogger.Info(this, "Служба запущена.");
		}

		protected override void OnStop()
		{
			ServicesWatcher.Stop();
			EventsLogger.Info(this, "Служба остановлена.");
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
			components = new Container();
			this.ServiceName = "Service1";
		}
	}
}

/*
 * Implements the command executor without real device control.
 */
using System;
using System.Linq;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Analysing;
using Welnovel.Panel.Analysing.Helpers;
using Welnovel.Panel.ModBus.Interfaces;
using Welnovel.Panel.ModBus.ModBusParams;

namespace Welnovel.Panel.Profile.Helpers
{
	internal class CommandExecutorDummy : IModBusCommandExecutor
	{
		public bool Connect(string sessionId)
		{
			try
			{
				EventsLogger.Info(this , "Выполнение команды Connect");
				// The profile chosen is the first whose cached holding registers hold a command
				// parameter with this session id.
				var profile = ProfileManager.Instance.Profiles.FirstOrDefault(
					p =>
						p.ModBusEngine.ModBus.Cache.HoldingRegisters.OfType<ChromatographCommandParam>().Any(pr => pr.SessionId == sessionId));
				// No matching profile means nothing is connected and the command fails.
				if(profile == null) return false;
				profile.IsSelected = true;
				ProfileManager.Instance.Connect(profile);
				EventsLogger.Info(this , "Команда Connect выполнена");
			}
			catch(Exception e)
			{
				EventsLogger.Error(this, e, "{D08FF7F1-4286-40F8-9973-3552C55945E6}");
				return false;
			}
			// True is returned only after the profile has been selected and connected without an
			// exception.
			return true;
		}

		public bool Disconnect()
		{
			// Disconnect reports success without doing anything.
			return true;
		}

		public bool Close()
		{
			// Close, Show and Restart fail when no application instance is set and otherwise
			// return the application's own result.
			return AppHelper.App != null && AppHelper.App.Close();
		}

		public bool Show()
		{
			return AppHelper.App != null && AppHelper.App.Show();
		}

		public bool Restart()
		{
			return AppHelper.App != null && AppHelper.App.Restart();
		}

		/// <summary>
		/// Every analysis, plan, task, power and instrument command below is refused by returning
		/// false, and no scheduler is supplied.
		/// </summary>
		public bool StartAnalysis(int channel)
		{
			return false;
		}

		public bool StopAnalysis(int channel)
		{
			return false;
		}

		public bool RunConfig()
		{
			return false;
		}

		public bool RunMethod(int channel)
		{
			return false;
		}

		public bool SetMode(string modeFile , int channel)
		{
			return false;
		}

		public bool StartPlan(string fileName)
		{
			return false;
		}

		public bool StopPlan()
		{
			return false;
		}

		public bool PausePlan()
		{
			return false;
		}

		public bool RepeatCurrentTask(int startChannel)
		{
			return false;
		}

		public bool SkipCurrentTask(int startChannel)
		{
			return false;
		}

		public bool Reboot()
		{
			return false;
		}

		public bool ShutDown()
		{
			return false;
		}

		public bool RunAnalytic()
		{
			return false;
		}

		public bool Cooling()
		{
			return false;
		}

		public bool Ignition()
		{
			return false;
		}

		public IScheduler GetScheduler()
		{
			return null;
		}
	}
}

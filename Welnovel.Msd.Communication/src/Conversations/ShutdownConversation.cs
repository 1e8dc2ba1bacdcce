using System;
using Welnovel.Msd.Communication.Frames;

namespace Welnovel.Msd.Communication.Conversations
{
	/// <summary>
	/// During shutdown, clears vacuum alarms whenever an alarm reading reports one.
	/// </summary>
	internal class ShutdownConversation : IDisposable
	{
		private readonly Msd _msd;

		/// <summary>
		/// Unsubscribes so the connection stops calling into this instance.
		/// </summary>
		public void Dispose()
		{
			_msd.Connection.AlarmsReaded -= OnAlarmsReaded;
		}

		private void OnAlarmsReaded(AlarmsReadable alarms)
		{
			if (alarms.State.HasFlag(AlarmsState.VacAlarm))
			{
				_msd.ClearAlarms(AlarmsState.VacAlarm);
			}
		}

		private ShutdownConversation(Msd msd)
		{
			_msd = msd;
		}

		/// <summary>
		/// Stops the analysis, sends the shutdown method (no scans, heaters off), switches off
		/// cathode, multiplier, dynode and RF power and the turbo pump, then clears vacuum alarms
		/// until the conversation is replaced.
		/// </summary>
		public static IDisposable Begin(Msd msd)
		{
			msd.Status.Stage = Stage.ShuttingDown;
			msd.Log.Info("BEGIN Shutdown conversation");
			msd.Connection.StopAnalysis(true);
			msd.Connection.SendMethod(Scanning.MethodFrameComposer.ShutdownFrame, true);
			msd.Connection.SetDigital(0, DigitalState.FilOn | DigitalState.MultEn | DigitalState.DynOn | DigitalState.RfPwrEn);
			msd.Connection.EnableTurboMolecularPump(false);

			var sc = new ShutdownConversation(msd);
			msd.Connection.AlarmsReaded += sc.OnAlarmsReaded;
			return sc;
		}

	}
}

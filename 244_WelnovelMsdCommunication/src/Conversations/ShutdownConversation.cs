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

	}
}

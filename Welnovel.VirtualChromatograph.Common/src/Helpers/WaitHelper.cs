using System;
using System.Threading;

namespace Welnovel.VirtualChromatograph.Common.Helpers
{
	public class WaitHelper
	{
		/// <summary>
		/// Polls the condition every checkInterval milliseconds. Returns false only when stopped
		/// reports true first. A null condition returns true at once.
		/// </summary>
		public static bool Wait(Func<bool> condition, int checkInterval = 1000, Func<bool> stopped = null)
		{
			while (condition?.Invoke() == false)
			{
				if (stopped?.Invoke() == true)
					return false;

				Thread.Sleep(checkInterval);
			}
			
			return true;
		}

		public static void WaitForTime(TimeSpan time, Func<bool> stopped)
		{
			// Waits until the next occurrence of the target time of day, which is tomorrow
			// when that time has already passed today.
			DateTime target = DateTime.Today + time;
			if (target <= DateTime.Now)
				target = target.AddDays(1);
			Wait(() => DateTime.Now >= target, 1000, stopped);
		}

		/// <summary>
		/// Works like Wait, but also runs repeatAction on the first cycle and then on every
		/// repeatOnCycle-th cycle after it.
		/// </summary>
		public static bool WaitWhile(Func<bool> condition, int checkInterval, int repeatOnCycle, Action repeatAction, Func<bool> stopped = null)
		{
			int cycle = 0;
			while (condition?.Invoke() == false)
			{
				if (stopped?.Invoke() == true)
					return false;

				// With repeatOnCycle = 3, the action runs on cycles 0, 3, 6 and so on.
				if (cycle++ % repeatOnCycle == 0)
				{
					repeatAction();
				}

				Thread.Sleep(checkInterval);
			}

			return true;
		}
	}
}

/*
 * Switches the calibration-gas valves and can wait for them to settle, calling a cancellation
 * callback during the wait. The QueueState overload picks the gas and the wait time from the tune,
 * then calls the Msd overload.
 */
using System;
using System.Linq;
using System.Threading;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Scanning;

namespace Welnovel.Msd.AutoTune
{
	public static class MsdExtension
	{
		public static void Wait(this Action checkCancellation, int millisecondsTimeout)
		{
			// Sleeps in steps of at most 500 ms and calls checkCancellation before each one, so
			// 5000 ms gives about ten checks; the callback can end the wait early only by
			// throwing, and the last step may overshoot.
			var stepTime = Math.Min(millisecondsTimeout, 500);
			var stopwatch = System.Diagnostics.Stopwatch.StartNew();
			while (stopwatch.ElapsedMilliseconds < millisecondsTimeout)
			{
				checkCancellation();
				Thread.Sleep(stepTime);
			}
		}

		public static bool SetCalibrationGas(this Communication.Msd msd, CalibrationGas gas, Action checkCancellation, int millisecondsToWait = 5000)
		{
			var diag = msd.Diagnostic;
			if (diag == null)
				return false;

			var vacuumValuesSet = default(VacuumValves); // 0b00.
			switch (gas)
			{
				case CalibrationGas.HighFlow: vacuumValuesSet = VacuumValves.CalGas2;  break; // 0b10.
				case CalibrationGas.LowFlow:  vacuumValuesSet = VacuumValves.CalGas1;   break; // 0b01.
			}

			var valves = diag.Vacuum.Valves;
			// Mask 252 keeps every bit except the lowest two, which then take the chosen gas; any
			// other gas value leaves both bits cleared.
			var ok = msd.Connection.OpenValves((valves & (VacuumValves)252) | (vacuumValuesSet));

			if (checkCancellation != null) // Needs to wait for opening.
			{
				// Waits only when the two gas bits actually change, so re-selecting the current
				// gas returns at once.
				if ((int)vacuumValuesSet != ((int)valves & 3))
					Wait(checkCancellation, millisecondsToWait);
			}
			return ok;
		}

		// msd.SetCalibrationGas(... ? HF : LF)
		public static bool SetCalibrationGas(this QueueState state, Action checkCancellation, bool? isHighFlow = null)
		{
			// Without isHighFlow, high flow is chosen only for ionization type 'C' with
			// non-negative polarity; type 'C' also waits 30000 ms instead of 5000.
			return state.Msd.SetCalibrationGas((isHighFlow ?? (state.Tune.IonizationType == 'C' &&
				state.Tune.IonizationPolarity >= 0)) ? CalibrationGas.HighFlow : CalibrationGas.LowFlow,
				checkCancellation, state.Tune.IonizationType == 'C' ? 30000 : 5000);
		} // end of method.
	} // end of class.
} // end of namespace.

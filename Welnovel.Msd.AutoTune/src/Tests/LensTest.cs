/*
 * Sweeps six lens channels through fixed voltage ramps over the connection and stores each
 * readback, its range check and its deviation from the ideal ramp. The test passes only when every
 * channel stays in range.
 */
using System;
using System.Collections.Generic;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using System.Linq;

namespace Welnovel.Msd.AutoTune.Tests
{
	public class LensTest : QueueItem
	{
		public override string Name { get { return Properties.Resources.LensTest; } }

		private readonly System.Collections.ObjectModel.ReadOnlyCollection<LensVoltage> _result;
		public IList<LensVoltage> Result { get { return _result; } }

		public LensTest()
		{
			_result = Array.AsReadOnly<LensVoltage>(new[]
			{
				new LensVoltage(LensChannel.ElecLens, 1.0, 130),
				new LensVoltage(LensChannel.Lens1, -130, 129.75),
				new LensVoltage(LensChannel.Lens2Gate, -130, 129.75),
				new LensVoltage(LensChannel.Lens3, -130, 129.75),
				new LensVoltage(LensChannel.PrefOffset, -130, 129.75),
				new LensVoltage(LensChannel.ElEnergy, 0.0, -130)
			});
		}

		/// <summary>
		/// Sweeps each lens from Start to End (100 steps): every readback must stay within 1 V of the
		/// sweep's range; the deviation from the ideal ramp is given as a standard deviation.
		/// </summary>
		protected override bool Run(QueueState state, Action checkCancellation)
		{
			const ushort steps = 100;
			foreach (var voltage in Result)
			{
				checkCancellation();
				voltage.Clear();
				var values = state.Msd.Connection.QueryLens(voltage.Channel, voltage.Start, voltage.End, steps);
				// A missing reply fails the whole test at once; channels after this one are not
				// measured.
				if (values == null) return false;
				var list = values.ToList();
				voltage.Values = list;
				var min = Math.Min(voltage.Start, voltage.End) - 1;
				var max = Math.Max(voltage.Start, voltage.End) + 1;
				// The channel also fails if the device returned anything other than exactly 100
				// points.
				voltage.IsInRange = list.Count == steps && list.All(value => min <= value && value <= max);
				// Ideal point i is Start + (End - Start) * i / 99, so i = 0 gives Start and i = 99
				// gives End.
				var ramp = list.Select((value, i) => value - (voltage.Start + (voltage.End - voltage.Start) * i / (steps - 1))).ToList();
				// Root mean square of the residuals, taken without subtracting their mean.
				// Math.Max keeps an empty list from dividing by zero.
				voltage.StandardDeviation = Math.Sqrt(ramp.Sum(value => value * value) / Math.Max(ramp.Count, 1));
			}
			// StandardDeviation is only reported and does not change the pass result.
			return Result.All(voltage => voltage.IsInRange);
		}
	}
}

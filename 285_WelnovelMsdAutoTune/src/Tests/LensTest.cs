using System;
using System.Collections.Generic;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;

namespace Welnovel.Msd.AutoTune.Tests
{
	public class LensTest : QueueItem
	{
		public override string Name { get { return Properties.Resources.LensTest; } }

		private readonly System.Collections.ObjectModel.ReadOnlyCollection<LensVoltage> _result;
		public IList<LensVoltage> Result { get { return _result; } }

		public LensTest()
		{
			// Six fixed entries, one per lens channel; the list is read-only, so the set of
			// channels and their order cannot change after construction.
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
	}
}

/*
 * Device exposing an analysis time and an event when its program changes.
 */
using System;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcProgrammableDevice
	{
		event Action<ILcProgrammableDevice> ProgramChanged;

		double AnalysisTime { get; }
	}
}

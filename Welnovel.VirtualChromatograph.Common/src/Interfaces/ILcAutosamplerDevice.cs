/*
 * Autosampler contract: external-start events, plus a measured periphery ID and a settable mode
 * parameter C.
 */
using Welnovel.VirtualChromatograph.Common.Attributes;

namespace Welnovel.VirtualChromatograph.Common.Interfaces
{
	public interface ILcAutosamplerDevice : ILcExtStartDevice
	{
		[MeasuredParameter(Alias = "PeripheryId")]
		string PeripheryID { get; }

		[ModeParameter(Alias = "C")]
		string C { get; set; }
	}
}

/*
 * Bundles the sampler's modes, configuration, user programs, calibration and service data with a
 * work-mode flag into one settings object.
 */
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData;

namespace Welnovel.Periphery.LAS2
{
	public class LASUISettings
	{
		public LASModes Modes { get; set; }
		public LASConfiguration Configuration { get; set; }
		public LASUserModes ProgModes { get; set; }
		public LASCalibration Calibration { get; set; }
		public LASService Service { get; set; }
		public bool WorkMode { get; set; }
	}
}
